/*
 * Fetches a student's report card for a course and phase from the educational web API. The request
 * and the status-code handling follow the same pattern as the other API classes. After parsing,
 * three cases stop the normal return: a null body, a false session flag or an empty subject list.
 * Errors are shown in an alert and rethrown as a plain Exception with the same message.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json;
using JaldeRia.Models;

namespace JaldeRia.API
{
    public class APIBoletim
    {
        /// <summary>
        /// Callers must handle two outcomes besides a report: a null return when the server sends
        /// no subjects, and an exception for every failure.
        /// </summary>
        public async Task<BoletimModel> BuscarBoletim(string token, string escola, string etapa, string codigo, string curso, int fase)
        {
            try
            {

                var uri = new Uri($"{APIInformation.UrlAcessoEducacionalWeb}Aluno/Boletim?token={token}&escola={escola}&etapa={etapa}&codigo={codigo}&curso={curso}&fase={fase}");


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

                        var json = JsonConvert.DeserializeObject<BoletimModel>(response.Content.ReadAsStringAsync().Result);


                        if (json == null)
                        {
                            throw new Exception("Nenhum boletim encontrado.");
                        }

                        // The session flag is checked before the subject count, so an expired
                        // token raises an error even when disciplinas is empty.
                        if (json.tokenValido == false)
                        {
                            throw new Exception("Sessão expirada. Faça login novamente.");
                        }

                        if (json.disciplinas.Count > 0)
                        {
                            return json;
                        }
                        else
                        {
                            // An empty subject list is not an error: no alert is shown and the
                            // caller gets null.
                            return null;
                        }


                    }
                }

            }
            catch (Exception ex)
            {

                // The alert text and the rethrown message are the same. For example, an invalid
                // token gives Sessão expirada in both.
                UserDialogs.Instance.Alert(ex.Message, "Atenção", "OK");
                throw new Exception(ex.Message);

            }

        }
    }
}
