/*
 * Turns a failed HTTP response into an exception whose error messages are stored in the
 * exception's Data dictionary. CreateApiException reads the body and first tries a shape with
 * Message and ModelState. Without a ModelState it reads the body as a flat string map, and if JSON
 * parsing throws it stores the reason phrase under key 0. Errors reads the Data values back as
 * strings, and StatusCode reads from the stored response.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;

namespace FENRATRA
{
    public class ApiException :Exception
    {
        public HttpResponseMessage Response { get; set; }
        public IEnumerable<string> Errors
        {
            get
            {
                // Every value CreateApiException adds is a string or null, so the cast succeeds; a
                // non-string value added elsewhere would make it throw.
                return this.Data.Values.Cast<string>().ToList();
            }


        }

        public HttpStatusCode StatusCode
        {
            // Throws NullReferenceException if the exception was built with a null response.
            get { return Response.StatusCode; }
        }

        public ApiException(HttpResponseMessage response)
        {
            Response = response;
        }
    }

    public class  ApiExceptioService
    {
        public static  ApiException CreateApiException(HttpResponseMessage response)
        {

            // Blocks until the whole body is read, which keeps the method synchronous.
            string apiError =response.Content.ReadAsStringAsync().Result ;

            
            // Only the shape of this template matters; DeserializeAnonymousType uses it to pick
            // the result type.
            var errorObjectWithModelState = new { Message = "", ModelState = new Dictionary<string, string[]>() };

            ApiException ex = new ApiException(response);

            try
            {
                var serializedError = JsonConvert.DeserializeAnonymousType(apiError, errorObjectWithModelState);

                if (serializedError?.ModelState != null)
                {

                    // Joins each field's messages with ". ", so ["Required","Too short"] becomes
                    // "Required. Too short"; field names are dropped and the entries are keyed 0,
                    // 1, 2 in dictionary order.
                    var errors = from kvp in serializedError.ModelState select string.Join(". ", kvp.Value);
                    for (int i = 0; i < errors.Count(); i++)
                        ex.Data.Add(i, errors.ElementAt(i));
               
                }
                else
                {
                    // Without a ModelState the body is read as a flat string map.
                    var errors = JsonConvert.DeserializeObject<Dictionary<string, string>>(apiError);

                    if (errors != null)
                    {
                        foreach (var pair in errors)
                        {
                            ex.Data.Add(pair.Key, pair.Value);
                        }
                    }
              

                }
            }
            catch (JsonException)
            {
                // A body that is not JSON of these shapes, such as a server error page, leaves
                // the status text as the one error.
                ex.Data.Add(0, response.ReasonPhrase);
            }

            return ex;


        }
    }
}
