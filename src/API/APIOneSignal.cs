/*
 * Sends a push player ID, together with the school, student code and token, to the gravarPlayerId
 * endpoint of the educational web API, and returns the DeviceModel reply. Failing status codes
 * become exceptions, as in the other API classes. A null reply and a false tokenValido both
 * produce the session-expired message. No alert is shown; the catch rethrows a plain Exception
 * that carries only the message.
 */
using Newtonsoft.Json;
using JaldeRia.API;
using JaldeRia.Models.OneSignal;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace JaldeRia.API
{
    public class APIOneSignal
    {

        /// <summary>
        /// The parameter order differs from the other calls: escola and codigo come before token,
        /// and the player ID comes last.
        /// </summary>
        public async Task<DeviceModel> GravarPlayerID(string escola, string codigo, string token, string playerId)
        {
            try
            {
                var uri = new Uri($"{APIInformation.UrlAcessoEducacionalWeb}Aluno/gravarPlayerId?escola={escola}&codigo={codigo}&token={token}&playerID={playerId}");


                using (var _client = new HttpClient())
                {

                    using (var response = await _client.GetAsync(uri))
                    {

                        if (!response.IsSuccessStatusCode)
                        {
                            switch (response.StatusCode)
                            {
                                case HttpStatusCode.Unauthorized:
                                case HttpStatusCode.Forbidden:
                                case HttpStatusCode.InternalServerError:
                                    throw new UnauthorizedAccessException("Erro ao buscar informação no servidor");
                                case HttpStatusCode.NotFound:
                                case HttpStatusCode.ServiceUnavailable:
                                    throw new InvalidOperationException("Verifique sua conexão com a internet");
                                default:
                                    throw new InvalidOperationException("Erro desconhecido ao buscar informação, entre em contato conosco.");
                            }
                        }

                        var json = JsonConvert.DeserializeObject<DeviceModel>(response.Content.ReadAsStringAsync().Result);


                        if (json == null)
                        {
                            // A null reply is reported as an expired session, not as missing data.
                            throw new UnauthorizedAccessException("Sessão expirada. Faça login novamente.");
                        }

                        if (json.tokenValido == false)
                        {
                            throw new Exception("Sessão expirada. Faça login novamente.");
                        }

                        return json;

                    }

                }

            }
            catch(Exception ex)
            {
                // Callers receive only the message text; the original exception type and stack
                // trace are dropped.
                throw new Exception(ex.Message);
            }

           

        }
    }
}
