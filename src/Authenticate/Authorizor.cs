/*
 * Gets and checks bearer tokens over HTTP. VerifyCredentials blocks and never throws: it turns
 * every outcome into a TortatiaTicket. IsTokenValid maps the server's answer, or a failed
 * connection, to an IsTokenValidResult.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using WebApiDemoClient.Http;
using WebApiDemoClient.Properties;

namespace WebApiDemoClient.Authenticate
{
    public class Authorizor : IAuthorizor
    {
        private readonly IHttpClientBuilder _httpClientBuilder;

        public Authorizor(IHttpClientBuilder httpClientBuilder)
        {
            _httpClientBuilder = httpClientBuilder;
        }

        /// <summary>
        /// Posts the credentials to the server's token endpoint. A good answer fills Token and
        /// ExpireTime; otherwise Status says why, and InnerException holds what stopped the
        /// request when the server can't be reached.
        /// </summary>
        public TortatiaTicket VerifyCredentials(string username, string password, string clientId)
        {
            var ticket = new TortatiaTicket();
            try
            {
                var content = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "grant_type", "password" },
                    { "username", username },
                    { "password", password },
                    { "client_id", clientId }
                });
                // A null token gives a client with no Authorization header, since no token exists
                // yet; the call blocks its thread until the server answers.
                var response = _httpClientBuilder.GenerateHttpClient(null).PostAsync(Settings.Default.ServerAddress + "token", content).GetAwaiter().GetResult();
                ticket.HttpStatusCode = response.StatusCode;
                // The body is read before the status check because both branches use it: the token
                // on success, the error description on failure.
                var tokenResponse = JsonConvert.DeserializeObject<TokenResponse>(DataRequester.ReadContent(response, Settings.Default.HttpCompress).GetAwaiter().GetResult());
                if (response.IsSuccessStatusCode)
                {
                    ticket.Token = tokenResponse.AccessToken;
                    // The expiry is on the local clock, counted from when the reply is handled: an
                    // ExpiresIn of 3600 read at 10:00 gives 11:00.
                    ticket.ExpireTime = DateTime.Now.AddSeconds(tokenResponse.ExpiresIn);
                }
                else
                {
                    // Falls back to the status code when the body carries no description or is
                    // empty.
                    ticket.Status = tokenResponse?.ErrorDescription ?? "Server returned status code " + response.StatusCode;
                }
            }
            catch (HttpRequestException e)
            {
                ticket.InnerException = e;
                ticket.Status = "Unable to connect to the server";
            }
            catch (Exception)
            {
                // Covers every other failure, such as a body that is not valid JSON; only the text
                // is kept, without the exception.
                ticket.Status = "An exception occured";
            }
            return ticket;
        }

        /// <summary>
        /// Asks a call that needs a valid token.
        /// </summary>
        public async Task<IsTokenValidResult> IsTokenValid(string token)
        {
            try
            {
                var response = await _httpClientBuilder.GenerateHttpClient(token).GetAsync(Settings.Default.ServerAddress + "api/token/valid");
                // Any non-success code counts as Invalid, a server error included, not only an
                // unauthorized answer.
                return response.IsSuccessStatusCode ? IsTokenValidResult.Valid : IsTokenValidResult.Invalid;
            }
            catch (HttpRequestException)
            {
                // Only connection failures are turned into a result; any other exception reaches
                // the awaiting caller.
                return IsTokenValidResult.UnableToConnect;
            }
        }

        /// <summary>
        /// Maps the token endpoint's snake_case JSON names onto properties; fields not listed are
        /// ignored.
        /// </summary>
        private class TokenResponse
        {
            [JsonProperty("access_token")]
            public string AccessToken { get; set; }

            [JsonProperty("expires_in")]
            public int ExpiresIn { get; set; }

            [JsonProperty("error_description")]
            public string ErrorDescription { get; set; }
        }
    }
}
