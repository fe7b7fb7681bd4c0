/*
 * Fetches student data from the educational web service: the student list for a school and token,
 * and a student's access entries, either as they come or turned into labelled pedagogical menu
 * items. Each method builds a GET URL on APIInformation.UrlAcessoEducacionalWeb, opens its own
 * HttpClient, maps failing HTTP status codes to exceptions with Portuguese messages, deserializes
 * the JSON body with Newtonsoft.Json and checks the tokenValido flag on the first element. Any
 * exception raised inside is shown to the user through UserDialogs and then rethrown as a plain
 * Exception, so callers get both an alert and a failure. AlunoAcessos and PedagogicoAcessos call
 * the same endpoint and differ in model type and post-processing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using JaldeRia.Models;
using Newtonsoft.Json;
using Acr.UserDialogs;

namespace JaldeRia.API
{
    public class APIAluno
    {
        /// <summary>
        /// Returns the students for the token and school code. A null or empty result counts as an
        /// error, so a call that returns has at least one student.
        /// </summary>
        public async Task<ObservableCollection<AlunoModel>> BuscarAlunos(string token, string escola)
        {
            try
            {
                // The path is appended straight after the base URL, so the base is expected to end
                // with a slash.
                var uri = new Uri(string.Format("{0}Aluno/Lista/json?token={1}&escola={2}", APIInformation.UrlAcessoEducacionalWeb, token, escola));
                using (var _client = new HttpClient())
                {
                    using (var _response = await _client.GetAsync(uri))
                    {
                        if (!_response.IsSuccessStatusCode)
                        {
                            // Status mapping: 401, 403 and 500 raise UnauthorizedAccessException,
                            // 404 and 503 are reported as a connection problem, and any other code
                            // gets a generic message. None of these reach the caller with their
                            // own type, because the catch below wraps them.
                            switch (_response.StatusCode)
                            {
                                case System.Net.HttpStatusCode.Unauthorized:
                                case System.Net.HttpStatusCode.Forbidden:
                                case System.Net.HttpStatusCode.InternalServerError:
                                    throw new System.UnauthorizedAccessException("Erro ao buscar informação no servidor");
                                case System.Net.HttpStatusCode.NotFound:
                                case System.Net.HttpStatusCode.ServiceUnavailable:
                                    throw new InvalidOperationException("Verifique sua conexão com a internet");
                                default:
                                    throw new InvalidOperationException("Erro desconhecido ao buscar informação, entre em contato conosco.");
                            }
                        }

                        // The body is read with .Result after the status check and must be a JSON
                        // array of students.
                        var _resultado = JsonConvert.DeserializeObject<ObservableCollection<AlunoModel>>(_response.Content.ReadAsStringAsync().Result);
                        if (_resultado == null || _resultado.Count == 0)
                        {
                            throw new Exception("Nenhum aluno encontrado.");
                        }

                        // An expired session is signalled by tokenValido being false on the first
                        // element, so only element 0 is checked.
                        if (_resultado[0].tokenValido == false)
                        {
                            throw new Exception("Sessão expirada. Faça login novamente.");
                        }

                        return _resultado;

                    }
                }
            }
            catch (Exception e)
            {
                // Callers receive a plain Exception with the same message; the original exception
                // type is not passed on.
                UserDialogs.Instance.Alert(e.Message, "Atenção", "OK");
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Returns the access entries of the student identified by codigo. Unlike BuscarAlunos, an
        /// empty list is a valid result; only a null deserialization fails.
        /// </summary>
        public async Task<List<AcessoModel>> AlunoAcessos(string token, string codigo)
        {
            try
            {
                var uri = new Uri(string.Format("{0}Aluno/Acessos?token={1}&codigo={2}", APIInformation.UrlAcessoEducacionalWeb, token, codigo));
                using (var _client = new HttpClient())
                {
                    using (var _response = await _client.GetAsync(uri))
                    {
                        if (!_response.IsSuccessStatusCode)
                        {
                            switch (_response.StatusCode)
                            {
                                case System.Net.HttpStatusCode.Unauthorized:
                                case System.Net.HttpStatusCode.Forbidden:
                                case System.Net.HttpStatusCode.InternalServerError:
                                    throw new System.UnauthorizedAccessException("Erro ao buscar informação no servidor");
                                case System.Net.HttpStatusCode.NotFound:
                                case System.Net.HttpStatusCode.ServiceUnavailable:
                                    throw new InvalidOperationException("Verifique sua conexão com a internet");
                                default:
                                    throw new InvalidOperationException("Erro desconhecido ao buscar informação, entre em contato conosco.");
                            }
                        }

                        var _resultado = JsonConvert.DeserializeObject<List<AcessoModel>>(_response.Content.ReadAsStringAsync().Result);
                        if (_resultado == null)
                        {
                            throw new Exception("Nenhum aluno encontrado.");
                        }

                        // The Count guard lets an empty list through without indexing element 0.
                        if (_resultado.Count > 0 && _resultado[0].tokenValido == false)
                        {
                            throw new Exception("Sessão expirada. Faça login novamente.");
                        }

                        return _resultado;

                    }
                }
            }
            catch (Exception e)
            {
                // The rethrown exception carries a fixed message rather than the original one,
                // which the user has already seen in the alert.
                UserDialogs.Instance.Alert(e.Message, "Atenção", "OK");
                throw new System.Exception("Erro ao buscar aluno(s)");
            }
        }

        /// <summary>
        /// Calls the same Aluno/Acessos endpoint as AlunoAcessos but deserializes into
        /// PedagogicoModel, turns the access codes into display labels and keeps only permitted
        /// entries.
        /// </summary>
        public async Task<List<PedagogicoModel>> PedagogicoAcessos(string token, string codigo)
        {
            try
            {
                var uri = new Uri(string.Format("{0}Aluno/Acessos?token={1}&codigo={2}", APIInformation.UrlAcessoEducacionalWeb, token, codigo));
                using (var _client = new HttpClient())
                {
                    using (var _response = await _client.GetAsync(uri))
                    {
                        if (!_response.IsSuccessStatusCode)
                        {
                            switch (_response.StatusCode)
                            {
                                case System.Net.HttpStatusCode.Unauthorized:
                                case System.Net.HttpStatusCode.Forbidden:
                                case System.Net.HttpStatusCode.InternalServerError:
                                    throw new System.UnauthorizedAccessException("Erro ao buscar informação no servidor");
                                case System.Net.HttpStatusCode.NotFound:
                                case System.Net.HttpStatusCode.ServiceUnavailable:
                                    throw new InvalidOperationException("Verifique sua conexão com a internet");
                                default:
                                    throw new InvalidOperationException("Erro desconhecido ao buscar informação, entre em contato conosco.");
                            }
                        }

                        var _resultado = JsonConvert.DeserializeObject<List<PedagogicoModel>>(_response.Content.ReadAsStringAsync().Result);
                        if (_resultado == null)
                        {
                            throw new Exception("Nenhum aluno encontrado.");
                        }

                        if (_resultado.Count > 0 && _resultado[0].tokenValido == false)
                        {
                            throw new Exception("Sessão expirada. Faça login novamente.");
                        }

                        // Each recognised code is relabelled in place on the deserialized object
                        // and added to pedagogicos; codes not handled below are dropped.
                        List<PedagogicoModel> pedagogicos = new List<PedagogicoModel>();
                        bool aulasAdicionada = false;
                        foreach (var model in _resultado)
                        {
                            // These are separate ifs, not else-if, but each relabel changes acesso
                            // to a text that no later check matches, so a model is added at most
                            // once.
                            if (model.acesso == "COM")
                            {
                                model.acesso = "Comunicados - Faltas - Ocorrências";
                                pedagogicos.Add(model);
                            }

                            if (model.acesso == "BOL")
                            {
                                model.acesso = "Boletim";
                                pedagogicos.Add(model);
                            }

                            // AUL and SV share the "Aulas" entry and only the first permitted one
                            // found is kept. Later AUL or SV entries are dropped.
                            if ((model.acesso == "AUL" || model.acesso == "SV") && model.permissao && !aulasAdicionada)
                            {
                                aulasAdicionada = true;
                                model.acesso = "Aulas";
                                pedagogicos.Add(model);
                            }

                            if (model.acesso == "NOP")
                            {
                                model.acesso = "Notas";
                                pedagogicos.Add(model);
                            }
                        }

                        // Permission is filtered only here, so COM, BOL and NOP entries without
                        // permission are relabelled but not returned. Example: COM permitted, AUL
                        // not permitted, SV permitted, AUL permitted gives two items, the
                        // communications entry and one Aulas entry built from the SV model.
                        return pedagogicos.Where(r=> r.permissao == true).ToList();

                    }
                }
            }
            catch (Exception e)
            {
                // As in AlunoAcessos, the caller gets a fixed message and the original one appears
                // only in the alert.
                UserDialogs.Instance.Alert(e.Message, "Atenção", "OK");
                throw new System.Exception("Erro ao buscar aluno(s)");
            }
        }
    }
}
