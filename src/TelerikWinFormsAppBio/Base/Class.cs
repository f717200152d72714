/*
 * Plain data holders with no behaviour of their own. Classes with a parameterless constructor
 * start with empty strings, zeros, and DateTime.Now in every date field. The other classes take
 * every value through a positional constructor and have no parameterless form. None of the
 * constructors validates or converts what it is given. Several classes repeat the same fields,
 * such as eid, name, office, email and mobile number, but none derives from another. A change to
 * one shape therefore has to be repeated in each class that should share it.
 */
using System;

namespace TelerikWinFormsAppBio.Base
{
    /// <summary>
    /// A single time record. SwipeID, time_mode, raw_data and machineip are strings, and eid is a
    /// long.
    /// </summary>
    public class Temp_time
    {
        public string SwipeID { get; set; }
        public DateTime tdate { get; set; }
        public DateTime ttime { get; set; }
        public string time_mode { get; set; }
        public string raw_data { get; set; }
        public long eid { get; set; }
        public string machineip { get; set; }

        public Temp_time()
        {
            SwipeID = "";
            // Each of these two lines reads the clock separately, so tdate and ttime can differ
            // slightly. Neither one is cut down to its date part or its time part.
            tdate = DateTime.Now;
            ttime = DateTime.Now;
            time_mode = "";
            raw_data = "";
            eid = 0;
            machineip = "";
        }
    }

    /// <summary>
    /// Repeats every field of Temp_time and adds EmpName. It is a separate class, so a field added
    /// to Temp_time does not appear here.
    /// </summary>
    public class Flag_Temp_time
    {
        public string SwipeID { get; set; }
        public string EmpName { get; set; }
        public DateTime tdate { get; set; }
        public DateTime ttime { get; set; }
        public string time_mode { get; set; }
        public string raw_data { get; set; }
        public long eid { get; set; }
        public string machineip { get; set; }

        public Flag_Temp_time()
        {
            SwipeID = "";
            EmpName = "";
            tdate = DateTime.Now;
            ttime = DateTime.Now;
            time_mode = "";
            raw_data = "";
            eid = 0;
            machineip = "";
        }
    }

    /// <summary>
    /// Row shape with two int counters, RN and RN1, and three int values: Flag, employmentstatus_id
    /// and attendance_id. All of them start at 0.
    /// </summary>
    public class flag_Attendance
    {
        public int RN { get; set; }
        public int RN1 { get; set; }
        public long eid { get; set; }
        public string EmpName { get; set; }
        public string OfficeName { get; set; }
        public string emp_status { get; set; }
        public DateTime tdate { get; set; }
        public DateTime timeValue { get; set; }
        public int Flag { get; set; }
        public int employmentstatus_id { get; set; }
        public int attendance_id { get; set; }

        public flag_Attendance()
        {
            RN = 0;
            RN1 = 0;
            eid = 0;
            EmpName = "";
            OfficeName = "";
            emp_status = "";
            tdate = DateTime.Now;
            timeValue = DateTime.Now;
            Flag = 0;
            employmentstatus_id = 0;
            attendance_id = 0;
        }
    }

    /// <summary>
    /// Both DateTime fields default to the moment of construction, so a fresh instance has
    /// inclusiveDate equal or close to timeEnd.
    /// </summary>
    public class FlagCeremoryDateTime
    {
        public int flagTime_id { get; set; }
        public string parameter { get; set; }
        public DateTime inclusiveDate { get; set; }
        public DateTime timeEnd { get; set; }

        public FlagCeremoryDateTime()
        {
            flagTime_id = 0;
            parameter = "";
            inclusiveDate = DateTime.Now;
            timeEnd = DateTime.Now;
        }
    }

    /// <summary>
    /// Pairs a machine address string with a date, which defaults to now.
    /// </summary>
    public class FlagCeremoryMachine
    {
        public string machine_ip { get; set; }
        public DateTime date { get; set; }

        public FlagCeremoryMachine()
        {
            machine_ip = "";
            date = DateTime.Now;
        }
    }

    /// <summary>
    /// Uses explicit private backing fields instead of auto-properties. It has no parameterless
    /// constructor, so every instance must be given all three values.
    /// </summary>
    public class Employee
    {
        long eid;
        string empName;
        /// <summary>
        /// Kept as a string, exactly as passed in. It is never parsed into a DateTime.
        /// </summary>
        string dateOccur;

        public long EID
        {
            get { return this.eid; }
            set { this.eid = value; }
        }
        public string EMPNAME
        {
            get { return this.empName; }
            set { this.empName = value; }
        }
        public string DATEOCCUR
        {
            get { return this.dateOccur; }
            set { this.dateOccur = value; }
        }

        /// <summary>
        /// Assigns through the public properties, which in turn write the backing fields.
        /// </summary>
        public Employee(long id, string EmpName, string dateoccur)
        {
            this.EID = id;
            this.EMPNAME = EmpName;
            this.DATEOCCUR = dateoccur;
        }
    }
    /// <summary>
    /// The date and time values are strings, while undertime, total_payment and balance are ints.
    /// Nothing here checks how they relate to each other.
    /// </summary>
    public class PASCO
    {
        public long eid { get; set; }
        public string name { get; set; }
        public string controlNo { get; set; }
        public string pasco_date { get; set; }
        public string itime { get; set; }
        public int undertime { get; set; }
        public int total_payment { get; set; }
        public int balance { get; set; }
        public string adjusted_time { get; set; }
        public string emailaddress { get; set; }
        public string mobile_no { get; set; }

        /// <summary>
        /// Eleven positional parameters, several of them adjacent strings or adjacent ints.
        /// Swapping two arguments of the same type still compiles and silently stores them in the
        /// wrong fields.
        /// </summary>
        public PASCO(long eid, string name, string controlNo, string pasco_date, string itime, int undertime, int total_payment, int balance, string adjusted_time, string emailaddress, string mobile_no)
        {
            this.eid = eid;
            this.name = name;
            this.controlNo = controlNo;
            this.pasco_date = pasco_date;
            this.itime = itime;
            this.undertime = undertime;
            this.total_payment = total_payment;
            this.balance = balance;
            this.adjusted_time = adjusted_time;
            this.emailaddress = emailaddress;
            this.mobile_no = mobile_no;
        }
    }

    /// <summary>
    /// total_VLWPEnjoyed and FL_Deduction are decimals, so fractional amounts are kept without
    /// rounding.
    /// </summary>
    public class FORCELEAVE
    {
        public long eid { get; set; }
        public string name { get; set; }
        public string officename { get; set; }
        public decimal total_VLWPEnjoyed { get; set; }
        public decimal FL_Deduction { get; set; }
        public string emailaddress { get; set; }
        public string mobile_no { get; set; }

        public FORCELEAVE(long eid, string name, string officename, decimal total_VLWPEnjoyed, decimal FL_Deduction, string emailaddress, string mobile_no)
        {
            this.eid = eid;
            this.name = name;
            this.officename = officename;
            this.total_VLWPEnjoyed = total_VLWPEnjoyed;
            this.FL_Deduction = FL_Deduction;
            this.emailaddress = emailaddress;
            this.mobile_no = mobile_no;
        }
    }

    public class TARDINESS
    {
        public long eid { get; set; }
        public string name { get; set; }
        public string officename { get; set; }
        /// <summary>
        /// Named emailadd here, while PASCO and FORCELEAVE use emailaddress for their email field.
        /// </summary>
        public string emailadd { get; set; }
        public string mobile_no { get; set; }
        public int tardiness { get; set; }

        public TARDINESS(long eid, string name, string officename, string emailadd, string mobile_no, int tardiness)
        {
            this.eid = eid;
            this.name = name;
            this.officename = officename;
            this.emailadd = emailadd;
            this.mobile_no = mobile_no;
            this.tardiness = tardiness;
        }
    }

    /// <summary>
    /// Has the same fields as TARDINESS plus absence. It is not derived from TARDINESS.
    /// </summary>
    public class SUMMARY
    {
        public long eid { get; set; }
        public string name { get; set; }
        public string officename { get; set; }
        public string emailadd { get; set; }
        public string mobile_no { get; set; }
        public int tardiness { get; set; }
        public int absence { get; set; }

        /// <summary>
        /// tardiness and absence are adjacent ints. Passing them in the wrong order compiles and
        /// swaps the two values.
        /// </summary>
        public SUMMARY(long eid, string name, string officename, string emailadd, string mobile_no, int tardiness , int absence)
        {
            this.eid = eid;
            this.name = name;
            this.officename = officename;
            this.emailadd = emailadd;
            this.mobile_no = mobile_no;
            this.tardiness = tardiness;
            this.absence = absence;
        }
    }

    public class time_entry_summary
    {
        public string SwipeID { get; set; }
        public string EmpName { get; set; }
        public long eid { get; set; }
        /// <summary>
        /// month_of and year_of default to 0, which is not a real month or year, until a caller
        /// sets them.
        /// </summary>
        public int month_of { get; set; }
        public int year_of { get; set; }
        public int Tardiness { get; set; }
        public int Absence { get; set; } 

        public time_entry_summary()
        {
            SwipeID = "";
            EmpName = "";
            eid = 0;
            month_of = 0;
            year_of = 0;
            Tardiness = 0;
            Absence = 0; 
        }
    }

    public class LEAVE_BALANCE
    {
        public long eid { get; set; }
        public string name { get; set; }
        public string officename { get; set; }
        public string emailadd { get; set; }
        public string mobile_no { get; set; }
        /// <summary>
        /// sick and vacation are adjacent decimal parameters in the constructor, so their order
        /// must match the call site.
        /// </summary>
        public decimal sick { get; set; }
        public decimal vacation { get; set; }

        public LEAVE_BALANCE(long eid, string name, string officename, string emailadd, string mobile_no, decimal sick, decimal vacation)
        {
            this.eid = eid;
            this.name = name;
            this.officename = officename;
            this.emailadd = emailadd;
            this.mobile_no = mobile_no;
            this.sick = sick;
            this.vacation = vacation;
        }
    }

    /// <summary>
    /// YearB and MonthB are stored apart from dateB, and nothing keeps them in step. A new instance
    /// has YearB and MonthB at 0 while dateB holds the current date.
    /// </summary>
    public class leaveBalance
    {
        public string SwipeNo { get; set; }
        public int YearB { get; set; }
        public int MonthB { get; set; }
        public DateTime dateB { get; set; }
        public decimal LBalance { get; set; }
        public long eid { get; set; }
        public leaveBalance()
        {
            SwipeNo = "";
            YearB = 0;
            MonthB = 0;
            dateB = DateTime.Now;
            LBalance = 0;
            eid = 0;
        }
    }

    public class Upload_LateUndertime
    {
        public long eid { get; set; }
        public string Office { get; set; }
        public string name { get; set; }
        public string emailadd { get; set; }
        public string mobile_no { get; set; }
        public decimal leaveCredits { get; set; }
        public decimal minTardiness { get; set; }
        public decimal dayEquivalent { get; set; }
        /// <summary>
        /// Stored as given. The class does not compute Balance or dayEquivalent from leaveCredits
        /// or minTardiness.
        /// </summary>
        public decimal Balance { get; set; }

        /// <summary>
        /// Takes Office before name, whereas Upload_Absences takes name before Office. Both are
        /// strings, so a call written for the wrong order compiles and swaps them.
        /// </summary>
        public Upload_LateUndertime(long eid, string Office,string name, string emailadd, string mobile_no, decimal leaveCredits,decimal minTardiness, decimal dayEquivalent, decimal Balance)
        {
            this.eid = eid;
            this.Office = Office;
            this.name = name;
            this.emailadd = emailadd;
            this.mobile_no = mobile_no;
            this.leaveCredits = leaveCredits;
            this.minTardiness = minTardiness;
            this.dayEquivalent = dayEquivalent;
            this.Balance = Balance;
        }
    }

    /// <summary>
    /// Holds the same four decimals as Upload_LateUndertime, keyed by eid, year and month instead
    /// of contact details. All of them start at 0.
    /// </summary>
    public class U_LateUndertime
    {
        public long eid { get; set; }
        public int year { get; set; }
        public int month { get; set; }
        public decimal leaveCredits { get; set; }
        public decimal minTardiness { get; set; }
        public decimal dayEquivalent { get; set; }
        public decimal Balance { get; set; }

        public U_LateUndertime()
        {
            eid = 0;
            year = 0;
            month = 0;
            leaveCredits = 0;
            minTardiness = 0;
            dayEquivalent = 0;
            Balance = 0;
        }
    }

    public class Upload_Absences
    {
        public long eid { get; set; }
        public string name { get; set; }
        public string Office { get; set; }
        public string emailadd { get; set; }
        public string mobile_no { get; set; }
        public int Absences { get; set; }

        /// <summary>
        /// Order here is eid, name, Office, then the contact strings and the Absences count.
        /// </summary>
        public Upload_Absences(long eid, string name, string Office, string emailadd, string mobile_no, int Absences)
        {
            this.eid = eid;
            this.name = name;
            this.Office = Office;
            this.emailadd = emailadd;
            this.mobile_no = mobile_no;
            this.Absences = Absences;
        }
    }

    public class NonCompliance
    {
        /// <summary>
        /// A string, not a DateTime, and it defaults to "" rather than to a date.
        /// </summary>
        public string DateofFiling { get; set; }
        public string TypeOfLeave { get; set; }
        public decimal VLWOP { get; set; }
        public long eid { get; set; }

        public NonCompliance()
        {
            DateofFiling = "";
            TypeOfLeave = "";
            VLWOP = 0;
            eid = 0;
        }
    }
}
