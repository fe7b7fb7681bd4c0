/*
 * Fetches a student's activity timeline and discipline list from a remote web service using HTTP
 * GET, and turns the JSON replies into model objects. Both methods follow the same path. Each
 * builds a query URL from the base address in APIInformation plus its arguments, sends it with a
 * new HttpClient, and maps failing status codes to exceptions with user-facing messages. A null
 * deserialization result is also treated as an error. Any exception raised inside is shown in an
 * alert dialog and then rethrown as a plain Exception, so callers must still catch it even though
 * the user has already been told.
 */
using System;
using System.Threading.Tasks;
using System.Net;
using JaldeRia.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using Acr.UserDialogs;
using System.Net.Http;

namespace JaldeRia.API
{
    public class APICareAtividades
    {
        /// <summary>
        /// Returns the activity list for one student, school, class, discipline and date. An empty
        /// JSON array comes back as an empty list and is not an error.
        /// </summary>
        public async Task<List<CareAtividadesModel>> BuscarAtividades(string token, string login, string escola, string turma, string disciplina, string data)
        {
            try
            {
                // The arguments are joined into the query in the order given here. The qtde and
                // pagina values are fixed, so callers cannot ask for another page or size.
                var uri = new Uri(APIInformation.UrlAcessoEducacionalWeb + "Atividades/listarTimeLine?token=" + token + "&escola=" + escola + "&turma=" + turma + "&disciplina=" + disciplina + "&aluno=" + login + "&data=" + data + "&qtde=100&pagina=1");


                using (var _client = new HttpClient())
                {
                    using (HttpResponseMessage response = await _client.GetAsync(uri))
                    {

                        if (!response.IsSuccessStatusCode)
                        {
                            // 401, 403 and 500 become UnauthorizedAccessException, and 404 and 503
                            // get the connectivity message. Every other non-success code gets the
                            // generic message. The catch below shows and replaces each of them.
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
                            // A body holding JSON null deserializes to null and is rejected below.
                            var result = JsonConvert.DeserializeObject<List<CareAtividadesModel>>(response.Content.ReadAsStringAsync().Result);

                            if (result == null)
                            {
                                throw new Exception("Nenhuma atividade encontrada.");
                            }
                            else
                            {
                                return result;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The alert also covers failures that happen before any request, such as a
                // malformed URI.
                UserDialogs.Instance.Alert(ex.Message, "Atenção", "OK");
                // Callers only ever see this fixed message, and the specific one reaches the user
                // through the alert.
                throw new Exception("Erro ao buscar atividade(s)");
            }
        }

        /// <summary>
        /// Same request and error flow as BuscarActivities, but it returns a single
        /// DisciplinasModel for the student identified by codigo.
        /// </summary>
        public async Task<DisciplinasModel> BuscarDisciplinas(string token, string escola, string codigo)
        {
            try
            {
                var uri = new Uri(APIInformation.UrlAcessoEducacionalWeb + "Aluno/listarDisciplinasAluno?token=" + token + "&escola=" + escola + "&codigo=" + codigo);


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
                            var result = JsonConvert.DeserializeObject<DisciplinasModel>(response.Content.ReadAsStringAsync().Result);

                            if (result == null)
                            {
                                throw new Exception("Nenhum aluno encontrado.");
                            }
                            else
                            {
                                return result;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.Alert(ex.Message, "Atenção", "OK");
                // Unlike BuscarAtividades, this keeps the original message but loses the original
                // exception type.
                throw new Exception(ex.Message);
            }
        }
    }
}
