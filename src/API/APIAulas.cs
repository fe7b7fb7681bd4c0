/*
 * Fetches two kinds of data for a student from the educational web API: the lesson and
 * virtual-room content for a class, optionally for one day, and the student's subject list. Each
 * method builds a GET query from APIInformation.UrlAcessoEducacionalWeb plus the caller's token
 * and school identifiers, sends it through a new HttpClient, turns non-success status codes into
 * exceptions with Portuguese messages, and deserializes the body with Newtonsoft.Json. Any
 * exception raised inside is shown to the user in an alert through UserDialogs and then rethrown
 * as a plain Exception holding only the message. A null return means there is nothing to show, not
 * an error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json;
using JaldeRia.API;
using JaldeRia.Models;

namespace JaldeRia.API
{
    public class APIAulas
    {

        /// <summary>
        /// Returns the deserialized list, returns null when there is no content, or alerts and
        /// throws. When data is given, the result is narrowed with == to entries whose Data equals
        /// it, so the value must match exactly; the filter can leave an empty list.
        /// </summary>
        public async Task<List<ListaAulasModel>> BuscarAulas(string token, string escola, string etapa, string codigo, string turma, DateTime? data)
        {

            // Without a date the literal ultima is sent instead of a date. With a date, the format
            // puts the two-digit month first, then the two-digit day, then the four-digit year, so
            // month 3, day 5 becomes 03/05/ followed by the year. The '/' in a .NET format string
            // is the current culture's date separator.
            var dataConsulta = "ultima";
            if (data != null)
            {
                dataConsulta = data.Value.ToString("MM/dd/yyyy");

            }



            try
            {

                // Paging is fixed at qtde=0 and pagina=1 for every call.
                var uri = new Uri($"{APIInformation.UrlAcessoEducacionalWeb}Aluno/SalaVirtualConteudo?token={token}&escola={escola}&etapa={etapa}&codigo={codigo}&turma={turma}&qtde=0&pagina=1&data={dataConsulta}");


                // A client is created and disposed on each call; the inner using also disposes the
                // response before the method returns.
                using (var _client = new HttpClient())
                {


                    using (var response = await _client.GetAsync(uri))
                    {

                        // Forbidden, Unauthorized and 500 become UnauthorizedAccessException, 404
                        // and 503 are reported as a connection problem, and any other failing code
                        // gets the generic message. The catch below rewraps all of them, so
                        // callers never see these exception types.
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

                        // The body is read by blocking on ReadAsStringAsync().Result instead of
                        // awaiting it. A JSON null body deserializes to null and leads to the
                        // Nenhum dado error. Malformed JSON throws inside the try, and the catch
                        // handles it like any other error.
                        var json = JsonConvert.DeserializeObject<List<ListaAulasModel>>(response.Content.ReadAsStringAsync().Result);


                        if (json == null)
                        {
                            throw new Exception("Nenhum dado encontrado.");
                        }

                        // No day, or a day with no content, is the same as a day with neither
                        // lessons nor virtual-room content.
                        if (json.Count == 0 || json[0].SVC.Count == 0)
                        {
                            return null;
                        }

                        // Token validity is read from the first virtual-room item when one exists,
                        // and otherwise from the first lesson. Apart from that source, the two
                        // branches behave the same.
                        if (json[0].SVC[0].salaVirtual.Count > 0)
                        {
                            if (json[0].SVC[0].salaVirtual[0].tokenValido == false)
                            {
                                throw new Exception("Sessão expirada. Faça login novamente.");
                            }

                            if (data == null)
                            {
                                return json;
                            }

                            // An empty filtered list is returned as is, unlike the null returned
                            // above for a response with no content.
                            return json.Where(r => r.Data == data).ToList();

                        }

                        if (json[0].SVC[0].aulas.Count > 0)
                        {
                            if (json[0].SVC[0].aulas[0].tokenValido == false)
                            {
                                throw new Exception("Sessão expirada. Faça login novamente.");
                            }
                            if (data == null)
                            {
                                return json;
                            }

                            return json.Where(r => r.Data == data).ToList();

                        }





                    }

                }


            }
            catch (Exception ex)
            {

                // The user sees the message here. The new Exception keeps only the message text,
                // so the original type, inner exception and stack trace are lost to callers.
                UserDialogs.Instance.Alert(ex.Message, "Atenção", "OK");
                throw new Exception(ex.Message);

            }

            // Reached when the first SVC entry has neither virtual-room items nor lessons.
            return null;
        }

        /// <summary>
        /// Fetches the subject list for one student. Unlike BuscarAulas, it does not check
        /// tokenValido and returns the deserialized model unless it is null.
        /// </summary>
        public async Task<DisciplinasModel> BuscarDisciplinas(string token, string escola, string codigo)
        {

            try
            {


                var uri = new Uri($"{APIInformation.UrlAcessoEducacionalWeb}Aluno/listarDisciplinasAluno?token={token}&escola={escola}&codigo={codigo}");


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

                        var json = JsonConvert.DeserializeObject<DisciplinasModel>(response.Content.ReadAsStringAsync().Result);


                        if (json == null)
                        {
                            throw new Exception("Nenhum aluno encontrado.");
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
    }


}
