/*
 * Extension methods that treat a string as SQL text or a stored procedure name, run it against SQL
 * Server and return the result as a DataTable, DataSet, DataRow, single value or flag. Every
 * method opens its own SqlConnection from the given connection string inside a using block, so no
 * connection is shared between calls and each one is closed when the method returns. Parameters
 * travel as SqlParam name/value pairs that are copied into SqlParameter objects. Some overloads
 * switch to stored-procedure mode only when at least one parameter is supplied.
 */
using System;
using System.Data.SqlClient;

public static class SQLClientHelper
{
    /// <summary>
    /// TableIndex picks one result set from a batch: for "SELECT 1; SELECT 2" an index of 1 returns
    /// the second table, and an index past the last table throws.
    /// </summary>
    public static System.Data.DataTable GetDataTable(this String Query, string ConnectionString, int TableIndex)
    {
        System.Data.DataSet Result = new System.Data.DataSet();
        using (var cn = new System.Data.SqlClient.SqlConnection(ConnectionString))
        {
            // The connection is opened before Fill, so Fill leaves it open and the using block is
            // what closes it.
            cn.Open();
            System.Data.SqlClient.SqlDataAdapter SQLDA = new System.Data.SqlClient.SqlDataAdapter(Query, cn);
            SQLDA.Fill(Result);
            // Returning from inside the using block still disposes the connection; the DataTable
            // is disconnected, so it stays readable afterwards.
            return Result.Tables[TableIndex];
        }
    }

    //----------------------------------------
    public static System.Data.DataTable GetDataTable(this String Query, string ConnectionString)
    {
        System.Data.DataSet Result = new System.Data.DataSet();
        using (var cn = new System.Data.SqlClient.SqlConnection(ConnectionString))
        {
            cn.Open();
            System.Data.SqlClient.SqlDataAdapter SQLDA = new System.Data.SqlClient.SqlDataAdapter(Query, cn);
            SQLDA.Fill(Result);
            return Result.Tables[0];
        }
    }

    //----------------------------------------
    public class SqlParam
    {
        /// <summary>
        /// Name and Value are copied unchanged into a SqlParameter by the overloads below; because
        /// Value is an object, the parameter's SQL type is inferred from its runtime type.
        /// </summary>
        public string Name { get; set; }
        public object Value { get; set; }
    }

    //----------------------------------------
    public static System.Data.DataTable GetDataTable(this String Query, string ConnectionString, System.Data.CommandType ComType, params SqlParam[] args)
    {
        System.Data.DataSet Result = new System.Data.DataSet();
        using (var cn = new System.Data.SqlClient.SqlConnection(ConnectionString))
        {
            cn.Open();
            System.Data.SqlClient.SqlDataAdapter SQLDA = new System.Data.SqlClient.SqlDataAdapter(Query, cn);

            // CommandType is applied whether or not parameters are given, so with StoredProcedure
            // the Query string must be a procedure name.
            SQLDA.SelectCommand.CommandType = ComType;
            // A call with no trailing SqlParam arguments gives an empty array, and the loop is
            // skipped.
            if (args.Length > 0)
            {
                foreach (var arg in args)
                {
                    System.Data.SqlClient.SqlParameter P = new System.Data.SqlClient.SqlParameter();
                    P.ParameterName = arg.Name;
                    P.Value = arg.Value;
                    SQLDA.SelectCommand.Parameters.Add(P);
                }
            }
            SQLDA.Fill(Result);
            return Result.Tables[0];
        }
    }

    //----------------------------------------
    public static System.Data.DataTable GetDataTable(this String Query, string ConnectionString, params SqlParam[] args)
    {
        System.Data.DataSet Result = new System.Data.DataSet();
        using (var cn = new System.Data.SqlClient.SqlConnection(ConnectionString))
        {
            cn.Open();
            // The adapter is built without a command; the command is assigned to it just before
            // Fill.
            System.Data.SqlClient.SqlDataAdapter SQLDA = new System.Data.SqlClient.SqlDataAdapter();

            System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(Query, cn);

            if (args.Length > 0)
            {
                // The mode is inferred from the arguments: with one or more SqlParam the Query is
                // run as a procedure name, and with none it runs as plain SQL text.
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                foreach (var arg in args)
                {
                    System.Data.SqlClient.SqlParameter P = new System.Data.SqlClient.SqlParameter();
                    P.ParameterName = arg.Name;
                    P.Value = arg.Value;
                    cmd.Parameters.Add(P);
                }
            }
            SQLDA.SelectCommand = cmd;
            SQLDA.Fill(Result);
            return Result.Tables[0];
        }
    }

    //----------------------------------------
    public static System.Data.DataSet GetDataSet(this String Query, string ConnectionString)
    {
        System.Data.DataSet Result = new System.Data.DataSet();
        using (var cn = new System.Data.SqlClient.SqlConnection(ConnectionString))
        {
            cn.Open();
            System.Data.SqlClient.SqlDataAdapter SQLDA = new System.Data.SqlClient.SqlDataAdapter(Query, cn);
            SQLDA.Fill(Result);
            return Result;
        }
    }

    //----------------------------------------
    public static System.Data.DataSet GetDataSet(this String Query, string ConnectionString, System.Data.CommandType ComType, params SqlParam[] args)
    {
        System.Data.DataSet Result = new System.Data.DataSet();
        using (var cn = new System.Data.SqlClient.SqlConnection(ConnectionString))
        {
            cn.Open();
            System.Data.SqlClient.SqlDataAdapter SQLDA = new System.Data.SqlClient.SqlDataAdapter(Query, cn);
            // Here ComType is applied only when parameters exist; with zero args the Query always
            // runs as text, even if StoredProcedure was passed.
            if (args.Length > 0)
            {
                SQLDA.SelectCommand.CommandType = ComType;
                foreach (var arg in args)
                {
                    // AddWithValue gives the same name/value pairing that the other overloads
                    // build by hand.
                    SQLDA.SelectCommand.Parameters.AddWithValue(arg.Name, arg.Value);
                }
            }

            SQLDA.Fill(Result);

            // Every result set is returned; the adapter names them Table, Table1, Table2 and so
            // on.
            return Result;
        }
    }

    //----------------------------------------
    public static object GetValue(this String Query, string ConnectionString)
    {
        using (var cn = new System.Data.SqlClient.SqlConnection(ConnectionString))
        {
            cn.Open();
            System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(Query, cn);
            // The loop body returns on its first pass, so this yields column 0 of the first row. A
            // query with no rows returns null, while a SQL NULL in that cell comes back as
            // DBNull.Value.
            var Reader = cmd.ExecuteReader();
            while (Reader.Read())
            {
                return Reader.GetValue(0);
            }
            return null;
        }
    }
    //----------------------------------------
    public static object GetValue(this String Query, string ConnectionString, int ColumnIndex)
    {
        // The whole result is loaded into memory to read one cell. Rows[0] throws on an empty
        // result, unlike the overload above, which returns null.
        System.Data.DataSet Result = new System.Data.DataSet();
        using (var cn = new System.Data.SqlClient.SqlConnection(ConnectionString))
        {
            cn.Open();
            System.Data.SqlClient.SqlDataAdapter SQLDA = new System.Data.SqlClient.SqlDataAdapter(Query, cn);
            SQLDA.Fill(Result);
            return Result.Tables[0].Rows[0][ColumnIndex];
        }
    }
    //----------------------------------------
    public static System.Data.DataRow TopOneRow(this String Query, string ConnectionString)
    {
        System.Data.DataSet Result = new System.Data.DataSet();
        using (var cn = new System.Data.SqlClient.SqlConnection(ConnectionString))
        {
            cn.Open();
            System.Data.SqlClient.SqlDataAdapter SQLDA = new System.Data.SqlClient.SqlDataAdapter(Query, cn);
            SQLDA.Fill(Result);
            // The returned DataRow stays usable after the connection closes; an empty result
            // throws instead of returning null.
            return Result.Tables[0].Rows[0];
        }
    }
    //----------------------------------------
    public static bool HasRows(this String Query, string ConnectionString)
    {
        using (var cn = new System.Data.SqlClient.SqlConnection(ConnectionString))
        {
            cn.Open();
            System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(Query, cn);
            // Only the first result set is checked, and no rows are read. Any row, even one with
            // all NULL columns, counts as true.
            var Reader = cmd.ExecuteReader();
            if (Reader.HasRows)
                return true;
            else
                return false;
        }
    }

    //----------------------------------------
    public static void ExecuteNonQuery(this String Query, string ConnectionString)
    {
        using (var cn = new System.Data.SqlClient.SqlConnection(ConnectionString))
        {
            cn.Open();
            System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(Query, cn);
            // The affected-row count that ExecuteNonQuery returns is not passed back to the
            // caller.
            cmd.ExecuteNonQuery();
        }
    }
    //----------------------------------------
    public static void ExecuteNonQuery(this String Query, string ConnectionString, System.Data.CommandType ComType, params SqlParam[] args)
    {
        using (var cn = new System.Data.SqlClient.SqlConnection(ConnectionString))
        {
            cn.Open();
            System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(Query, cn);
            // As in GetDataSet, ComType takes effect only when at least one parameter is supplied;
            // otherwise the Query runs as text.
            if (args.Length > 0)
            {
                cmd.CommandType = ComType;
                foreach (var arg in args)
                {
                    System.Data.SqlClient.SqlParameter P = new System.Data.SqlClient.SqlParameter();
                    P.ParameterName = arg.Name;
                    P.Value = arg.Value;
                    cmd.Parameters.Add(P);
                }
            }
            cmd.ExecuteNonQuery();
        }
    }
    //----------------------------------------
    public static object ExecuteScalar(this String Query, string ConnectionString, params SqlParam[] args)
    {
        using (var cn = new System.Data.SqlClient.SqlConnection(ConnectionString))
        {
            cn.Open();
            System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(Query, cn);
            if (args.Length > 0)
            {
                // Stored-procedure mode is inferred from the presence of parameters, the same way
                // as in the parameterised GetDataTable without a ComType.
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                foreach (var arg in args)
                {
                    System.Data.SqlClient.SqlParameter P = new System.Data.SqlClient.SqlParameter();
                    P.ParameterName = arg.Name;
                    P.Value = arg.Value;
                    cmd.Parameters.Add(P);
                }
            }
            // ExecuteScalar returns column 0 of the first row. It gives null when there are no
            // rows and DBNull.Value when that cell is SQL NULL.
            return cmd.ExecuteScalar();
        }
    }
    //----------------------------------------
    public static object ExecuteScalar(this String Query, string ConnectionString, System.Data.CommandType ComType, params SqlParam[] args)
    {
        using (var cn = new System.Data.SqlClient.SqlConnection(ConnectionString))
        {
            cn.Open();
            System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(Query, cn);
            if (args.Length > 0)
            {
                // ComType is ignored when no parameters are given, so a parameterless stored
                // procedure call runs as text.
                cmd.CommandType = ComType;
                foreach (var arg in args)
                {
                    System.Data.SqlClient.SqlParameter P = new System.Data.SqlClient.SqlParameter();
                    P.ParameterName = arg.Name;
                    P.Value = arg.Value;
                    cmd.Parameters.Add(P);
                }
            }
            return cmd.ExecuteScalar();
        }
    }
    //----------------------------------------
}
