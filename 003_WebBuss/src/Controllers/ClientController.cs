/*
 * A Web API controller whose GET actions return fixed strings, whatever the id, and whose POST,
 * PUT and DELETE actions take input without acting on it.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;

namespace WebBuss.Controllers
{
    public class ClientController : ApiController
    {
        // GET api/client
        public IEnumerable<string> Get()
        {
            return new string[] { "value1", "value2" };
        }

        // GET api/client/5
        public string Get(int id)
        {
            return "value";
        }

        // POST api/client
        public void Post([FromBody]string value)
        {
        }

        // PUT api/client/5
        public void Put(int id, [FromBody]string value)
        {
        }

        // DELETE api/client/5
        public void Delete(int id)
        {
        }
    }
}
