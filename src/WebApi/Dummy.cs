/*
 * An AppWebApi under ApiId.Dummy that overrides nothing.
 */
using WebApi;
using Machikoro;

namespace WebApi
{
    public class Dummy : AppWebApi
    {
        public Dummy() : base(WebApi.ApiId.Dummy)
        {
        }
    }
}
