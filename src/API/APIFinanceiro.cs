/*
 * Fetches the student's financial records from the educational web API as a list. 403, 401 and 503
 * are reported as Erro API, and a null body raises an error. The session flag is checked on the
 * first record only when the list has items. An empty list is returned as is, and errors are
 * rethrown by message without an alert.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using JaldeRia.API;
using JaldeRia.Models;

namespace JaldeRia.API
{
    public class APIFinanceiro
    {
        /// <summary>
        /// Returns the whole deserialized list without filtering; callers must treat an empty list
        /// as no records.
        /// </summary>
        public async Task<List<FinanceiroModel>> BuscarInfoFinanceiro(string token, string escola, string codigo)
        {

            try
            {


                var uri = new Uri($"{APIInformation.UrlAcessoEducacionalWeb}Aluno/Financeiro/json?token={token}&escola={escola}&codigo={codigo}");


                using (var _client = new HttpClient())
                {


                    using (var response = await _client.GetAsync(uri))
                    {

                        if (!response.IsSuccessStatusCode)
                        {
                            switch (response.StatusCode)
                            {
                                case HttpStatusCode.Forbidden:
                                    throw new UnauthorizedAccessException("Erro API");
                                case HttpStatusCode.Unauthorized:
                                    throw new UnauthorizedAccessException("Erro API");
                                case HttpStatusCode.InternalServerError:
                                    throw new UnauthorizedAccessException("Erro ao buscar informação no servidor");
                                case HttpStatusCode.ServiceUnavailable:
                                    throw new UnauthorizedAccessException("Erro API");
                                case HttpStatusCode.NotFound:
                                    throw new InvalidOperationException("Verifique sua conexão com a internet");
                                default:
                                    throw new InvalidOperationException("Erro desconhecido ao buscar informação, entre em contato conosco.");
                            }
                        }

                        var json = JsonConvert.DeserializeObject<List<FinanceiroModel>>(response.Content.ReadAsStringAsync().Result);


                        if (json == null)
                        {
                            throw new Exception("Nenhum boleto encontrado.");
                        }


                        // The count guard stops json[0] from being read on an empty list. An empty
                        // list skips the session check and goes on to the final return.
                        if (json.Count > 0)
                        {

                            if (json[0].tokenValido == false)
                            {
                                throw new Exception("Sessão expirada. Faça login novamente.");
                            }
                            else
                            {
                                return json;
                            }



                        }







                        // Only reached with an empty list. Both returns hand back the same
                        // deserialized object.
                        return json;
                    }
                }

            }
            catch (Exception ex)
            {
     
                // Only the message text survives the rethrow; the type and stack trace of the
                // original exception are dropped.
                throw new Exception(ex.Message);

            }

        }
    }
}
