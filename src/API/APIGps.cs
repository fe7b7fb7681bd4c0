/*
 * Handles location with the educational web API. One call sends the device's coordinates and a
 * situation value for a student to the Portaria/LocalizacaoGravar endpoint. The other fetches the
 * school's location. Each builds a GET request, turns failing status codes into exceptions,
 * deserializes a single model, and rejects it when it is null or when tokenValido is false. Errors
 * are shown to the user in an alert and then rethrown as a plain Exception that carries only the
 * message.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Acr.UserDialogs;
using GalaSoft.MvvmLight.Views;
using Newtonsoft.Json;
using JaldeRia.API;
using JaldeRia.Models;

namespace JaldeRia.API
{
    public class APIGps
    {

        /// <summary>
        /// The coordinates arrive as text and may use a decimal comma. codigo is sent in the
        /// listaAlunos parameter, and situacao is sent unchanged.
        /// </summary>
        public async Task<GPSModel> AtivarGps(string Latitude, string Longitude, string token, string escola, string codigo, string situacao)
        {
            try
            {

                // Commas are replaced with dots, so 12,5 becomes 12.5. A null Latitude or
                // Longitude throws here, inside the try, and is alerted like any other error.
                Latitude = Latitude.Replace(",", ".");
                Longitude = Longitude.Replace(",", ".");

                var uri = new Uri($"{APIInformation.UrlAcessoEducacionalWeb}Portaria/LocalizacaoGravar/json?token={token}&escola={escola}&Latitude={Latitude}&Longitude={Longitude}&situacao={situacao}&listaAlunos={codigo}");


                using (var _client = new HttpClient())
                {


                    using (var response = await _client.GetAsync(uri))
                    {

                        if (!response.IsSuccessStatusCode)
                        {
                            switch (response.StatusCode)
                            {
                                case HttpStatusCode.Forbidden:
                                case HttpStatusCode.Unauthorized:
                                case HttpStatusCode.InternalServerError:
                                    throw new UnauthorizedAccessException("Erro ao buscar informação no servidor");
                                case HttpStatusCode.NotFound:
                                case HttpStatusCode.ServiceUnavailable:
                                    throw new InvalidOperationException("Verifique sua conexão com a internet");
                                default:
                                    throw new InvalidOperationException("Erro desconhecido ao buscar informação, entre em contato conosco.");
                            }
                        }

                        var json = JsonConvert.DeserializeObject<GPSModel>(response.Content.ReadAsStringAsync().Result);


                        if (json == null)
                        {
                            throw new Exception("Nenhum gps encontrado.");
                        }

                        // An expired session is reported as an error even though the HTTP request
                        // itself succeeded.
                        if (json.tokenValido == false)
                        {
                            throw new Exception("Sessão expirada. Faça login novamente.");
                        }

                         


                        return json;



                    }
                }

            }
            catch (Exception ex)
            {

                UserDialogs.Instance.Alert(ex.Message, "Atenção", "OK");
                throw new Exception(ex.Message);

            }

        }

        /// <summary>
        /// Checks escola before sending any request. A null school code fails fast with a message
        /// asking for it, and that message is alerted like other errors. An empty string passes
        /// this check.
        /// </summary>
        public async Task<LocalizacaoColegioModel> BuscarLocalizacaoColegio(string token, string escola, string codigo)
        {
            try
            {

                if (escola == null)
                {
                    throw new UnauthorizedAccessException("Informe o código do colégio");
                }

                var uri = new Uri($"{APIInformation.UrlAcessoEducacionalWeb}Aluno/obterLocalizacaoColegio?token={token}&escola={escola}&codigo={codigo}");


                using (var _client = new HttpClient())
                {


                    using (var response = await _client.GetAsync(uri))
                    {

                        if (!response.IsSuccessStatusCode)
                        {
                            switch (response.StatusCode)
                            {
                                case HttpStatusCode.Forbidden:
                                case HttpStatusCode.Unauthorized:
                                case HttpStatusCode.InternalServerError:
                                    throw new UnauthorizedAccessException("Erro ao buscar informação no servidor");
                                case HttpStatusCode.NotFound:
                                case HttpStatusCode.ServiceUnavailable:
                                    throw new InvalidOperationException("Verifique sua conexão com a internet");
                                default:
                                    throw new InvalidOperationException("Erro desconhecido ao buscar informação, entre em contato conosco.");
                            }
                        }

                        var json = JsonConvert.DeserializeObject<LocalizacaoColegioModel>(response.Content.ReadAsStringAsync().Result);


                        if (json == null)
                        {
                            // This is raised as UnauthorizedAccessException, but the catch turns
                            // every exception into a plain Exception.
                            throw new UnauthorizedAccessException("Informação não encontrada.");
                        }

                        if (json.tokenValido == false)
                        {
                            throw new Exception("Sessão expirada. Faça login novamente.");
                        }

                        return json;



                    }
                }

            }
            catch (Exception ex)
            {

                // The alert and the rethrown exception carry the same text, including the Informe
                // o código do colégio message from the check above.
                UserDialogs.Instance.Alert(ex.Message, "Atenção", "OK");
                throw new Exception(ex.Message);

            }

        }
    }
}
