/*
 * Fetches the list of DestaquesModel entries for a school, stage and student from the web service.
 * It uses the same status-code mapping and alert-then-rethrow handling as the other API classes.
 * It also rejects replies whose first entry reports an invalid token. Every failure is shown to
 * the user in an alert, then rethrown as a plain Exception carrying the same message.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json;
using JaldeRia.Models;

namespace JaldeRia.API
{
    public class APIDestaques
    {
        public async Task<List<DestaquesModel>> BuscarDestaques(String token, string escola, string etapa, string codigo, bool adm, bool timeline)
        {
            
            try
            {
                // string.Format writes adm as "True" or "False". Only the arguments listed in the
                // format string go into the query.
                var uri = new Uri(string.Format("{0}Aluno/Destaques/json?token={1}&escola={2}&etapa={3}&codigo={4}&adm={5}", APIInformation.UrlAcessoEducacionalWeb, token, escola, etapa, codigo, adm));


                using (var _client = new HttpClient())
                {
                    using (HttpResponseMessage response = await _client.GetAsync(uri))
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
                        else
                        {
                            var result = JsonConvert.DeserializeObject<List<DestaquesModel>>(response.Content.ReadAsStringAsync().Result);

                            if (result == null)
                            {
                                throw new Exception("Nenhum destaque encontrado.");
                            }
                            else
                            {
                                // The token check looks only at the first entry. An empty list
                                // skips it and is returned as is.
                                if (result.Count > 0 && result[0].tokenValido == false) 
                                {
                                    // This is caught by the handler below, so the user sees this
                                    // session message in the alert and the caller receives it
                                    // again.
                                    throw new Exception("Sessão expirada. Faça login novamente.");
                                }
                                return result;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.Alert(ex.Message, "Atenção", "OK");
                throw new Exception(ex.Message);
            }
        }
    }
}
