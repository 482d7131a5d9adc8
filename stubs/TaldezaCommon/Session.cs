// Stand-in for TaldezaCommon's Auth.Session: sign-in is not rebuilt; the host sets the endpoint
// and the token that the library reads.
namespace TALDEZA.Common.Auth
{
    public class Token
    {
        public string AccessToken { get; set; }
    }

    public class Session
    {
        public static Session Singleton { get; } = new Session();

        /// <summary>The service address, ending in "/".</summary>
        public string Endpoint { get; set; }

        public Token Token { get; set; }
    }
}
