/*
 * Groups the student calls for absences, occurrences, notices and the notice timeline, all against
 * APIInformation.UrlAcessoEducacionalWeb. Each of them sends one GET with the token and school
 * identifiers in the query, turns non-success status codes into exceptions and deserializes a JSON
 * list. Only the first element of the list is checked, for the session flag and, in some calls,
 * for a missing codigo. The absences, occurrences and notices calls alert the user before
 * rethrowing the message. The timeline call rethrows without an alert, so the caller decides how
 * to show the error.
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
    public class APIComunicados
    {
         
        public async Task<List<AlunoModel>> BuscarAvisosComunicado(string token, string escola)
        {
            return null;
        }

        /// <summary>
        /// Requests up to 99 lesson records from page 1 and keeps only the records that have an
        /// absence value.
        /// </summary>
        public async Task<List<FaltasModel>> BuscarFaltas(string token, string escola, string etapa, string turma, string codigo)
        {
            try
            {

                var uri = new Uri($"{APIInformation.UrlAcessoEducacionalWeb}Aluno/Aulas/json?token={token}&escola={escola}&etapa={etapa}&turma={turma}&codigo={codigo}&qtde=99&pagina=1");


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

                        // A JSON null body becomes null and is reported as an error. A JSON empty
                        // array is a non-null, empty list and reaches the first-record check
                        // below.
                        var json = JsonConvert.DeserializeObject<List<FaltasModel>>(response.Content.ReadAsStringAsync().Result);


                        if (json == null)
                        {
                            throw new Exception("Nenhum aluno encontrado.");
                        }

                        // Only the first record's tokenValido is read; the other records are not
                        // checked.
                        if (json[0].tokenValido == false)
                        {
                            throw new Exception("Sessão expirada. Faça login novamente.");
                        }

                        // For records whose faltas are 2, an empty string and null, only the first
                        // is returned. If every record lacks faltas, the result is an empty list,
                        // not null.
                        return json.Where(f => string.IsNullOrEmpty(f.faltas) == false).ToList();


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
        /// Requests up to 99 occurrences from page 1. Unlike BuscarFaltas, it returns the list
        /// unfiltered. When the first record has no codigo, it raises an error instead of returning
        /// an empty list.
        /// </summary>
        public async Task<List<OcorrenciasModel>> BuscarOcorrencias(string token, string escola, string etapa, string codigo)
        {
            try
            {

                var uri = new Uri($"{APIInformation.UrlAcessoEducacionalWeb}Aluno/Ocorrencias/json?token={token}&escola={escola}&etapa={etapa}&codigo={codigo}&qtde=99&pagina=1");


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

                        var json = JsonConvert.DeserializeObject<List<OcorrenciasModel>>(response.Content.ReadAsStringAsync().Result);


                        if (json == null)
                        {
                            throw new Exception("Nenhuma ocorrência encontrada.");
                        }

                        if (json[0].tokenValido == false)
                        {
                            throw new Exception("Sessão expirada. Faça login novamente.");
                        }



                        // A first item with a null codigo counts as no occurrences. This reaches
                        // the user as an alert and reaches the caller as an exception.
                        if (json[0].codigo == null)
                        {
                            throw new Exception("Nenhuma ocorrência encontrada.");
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
        /// Follows the same flow as BuscarOcorrencias, for notices. Its status handling differs:
        /// 403, 401 and 503 raise the short Erro API message, 500 raises the server message and 404
        /// raises the connection message.
        /// </summary>
        public async Task<List<ComunicadosModel>> BuscarComunicados(string token, string escola, string etapa, string codigo)
        {
            try
            {

                var uri = new Uri($"{APIInformation.UrlAcessoEducacionalWeb}Aluno/Comunicados/json?token={token}&escola={escola}&etapa={etapa}&codigo={codigo}&qtde=99&pagina=1");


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

                        var json = JsonConvert.DeserializeObject<List<ComunicadosModel>>(response.Content.ReadAsStringAsync().Result);


                        if (json == null)
                        {
                            throw new Exception("Nenhum comunicado encontrado.");
                        }

                        if (json[0].tokenValido == false)
                        {
                            throw new Exception("Sessão expirada. Faça login novamente.");
                        }

                        // As with occurrences, a first item without codigo counts as no notices
                        // and is raised as an error.
                        if (json[0].codigo == null)
                        {
                            throw new Exception("Nenhum comunicado encontrado.");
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
        /// data is passed into the query as an already formatted string, unlike BuscarAulas, which
        /// formats a DateTime itself. Paging is fixed at qtde=0 and pagina=1.
        /// </summary>
        public async Task<List<ListaComunicadosModel>> BuscarUltimosComunicados(string token, string escola, string etapa, string codigo, string turma, string data)
        {
            try
            {


                var uri = new Uri($"{APIInformation.UrlAcessoEducacionalWeb}Aluno/timeline?token={token}&escola={escola}&etapa={etapa}&codigo={codigo}&turma={turma}&qtde=0&pagina=1&data={data}");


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
                                    throw new UnauthorizedAccessException("Erro ao buscar informação no servidor:");
                                case HttpStatusCode.ServiceUnavailable:
                                    throw new UnauthorizedAccessException("Erro API");
                                case HttpStatusCode.NotFound:
                                    throw new InvalidOperationException("Verifique sua conexão com a internet");
                                default:
                                    throw new InvalidOperationException("Erro desconhecido ao buscar informação, entre em contato conosco.");
                            }
                        }

                        // The result is a list of timeline groups, and each group nests its
                        // notices.
                        var json = JsonConvert.DeserializeObject<List<ListaComunicadosModel>>(response.Content.ReadAsStringAsync().Result);


                        if (json == null)
                        {
                            throw new Exception("Nenhum aluno encontrado.");
                        }

                        // Session validity is read three levels deep: from the first notice of the
                        // first timeline entry of the first result.
                        if (json[0].TimeLine[0].comunicados[0].tokenValido == false)
                        {
                            throw new Exception("Sessão expirada. Faça login novamente.");
                        }

                        return json;
                    }
                }

            }
            catch (Exception ex)
            {
  
                // No alert is shown here. The message is rethrown as a plain Exception, and the
                // caller chooses how to display it.
                throw new Exception(ex.Message);

            }

        }



    }
}
