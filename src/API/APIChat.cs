/*
 * Wraps the chat endpoints of the educational web service: listing the channels a user can access,
 * listing destinations in a channel, loading a conversation, sending a message and counting unread
 * notifications. Every method builds a GET URL on APIInformation.UrlAcessoEducacionalWeb, uses its
 * own HttpClient, maps failing status codes to exceptions, deserializes the JSON with
 * Newtonsoft.Json and, on any exception, shows the message through UserDialogs and rethrows a
 * plain Exception with the same text. Loading a conversation has a side effect as well: before
 * returning, it sends one request per unread message addressed to the user to mark it as read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using JaldeRia.Models;
using Newtonsoft.Json;
using JaldeRia.Models.Chat;
using Acr.UserDialogs;

namespace JaldeRia.API
{
    public class APIChat
    {
        /// <summary>
        /// Lists the channels for user codigo in the given school and keeps only those whose Acesso
        /// is true. An empty list and a first element without idCanal are both reported as no
        /// channels found.
        /// </summary>
        public async Task<List<CanalModel>> BuscarCanais(string token, string escola, string codigo)
        {
            try
            {
                var uri = new Uri(string.Format("{0}MensagensNovo/listarCanaisAcesso?JSON&token={1}&escola={2}&codigo={3}", APIInformation.UrlAcessoEducacionalWeb, token, escola, codigo));
                using (var _client = new HttpClient())
                {
                    using (var _response = await _client.GetAsync(uri))
                    {
                        if (!_response.IsSuccessStatusCode)
                        {
                            // Status mapping: 401, 403 and 500 raise UnauthorizedAccessException,
                            // 404 and 503 are reported as a connection problem, and any other code
                            // gets a generic message; the catch below turns all of them into a
                            // plain Exception with the same message.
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

                        var _resultado = JsonConvert.DeserializeObject<List<CanalModel>>(_response.Content.ReadAsStringAsync().Result);
                        if (_resultado.Count == 0)
                        {
                            throw new Exception("Nenhum canal encontrado.");
                        }

                        // This check runs before the token check, so a reply without idCanal
                        // reports no channels even when tokenValido is false.
                        if (!_resultado[0].idCanal.HasValue)
                        {
                            throw new Exception("Nenhum canal encontrado.");
                        }

                        if (_resultado[0].tokenValido == false)
                        {
                            throw new Exception("Sessão expirada. Faça login novamente.");
                        }


                        // Filtering comes after all checks, so a list in which no channel has
                        // access returns empty without an error.
                        return _resultado.Where(c => c.Acesso == true).ToList();

                    }
                }
            }
            catch (Exception e)
            {
                UserDialogs.Instance.Alert(e.Message, "Atenção", "OK");
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Lists the destinations in channel canal for origin codigo, with tipo and grupo passed
        /// through to the server. codigo is sent as codigoOrigem, and string.Format writes the bool
        /// grupo as True or False.
        /// </summary>
        public async Task<List<GrupoModel>> BuscarGrupo(string token, string escola, string codigo, string tipo, int canal, bool grupo)
        {
            try
            {
                var uri = new Uri(string.Format("{0}MensagensNovo/listarDestino?JSON&token={1}&escola={2}&Tipo={3}&canal={4}&codigoOrigem={5}&grupo={6}", APIInformation.UrlAcessoEducacionalWeb, token, escola, tipo, canal, codigo, grupo));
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

                        var _resultado = JsonConvert.DeserializeObject<List<GrupoModel>>(_response.Content.ReadAsStringAsync().Result);
                        // A first element with codigo 0 means the channel has no active contacts:
                        // the user is alerted and an empty list is returned instead of an
                        // exception. This runs before the token check, so that reply is never
                        // treated as an expired session.
                        if (_resultado[0].codigo == 0)
                        {
                            UserDialogs.Instance.Alert("O canal selecionado não possui nenhum contato ativo.", "Atenção", "OK");
                            return new List<GrupoModel>();
                        }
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
                UserDialogs.Instance.Alert(e.Message, "Atenção", "OK");
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Loads the conversation between origin codigo and the given destination, requesting page
        /// 0 only, then marks as read the unread messages addressed to codigo.
        /// </summary>
        public async Task<List<MensagemModel>> BuscarMensagens(string token, string escola, string codigo, int codigoDestino, int idUsuarioDestino, string tipo, int canal, bool grupoDestino)
        {
            try
            {
                // The placeholders do not follow the parameter order: {3} is tipo, {4} is canal
                // sent as idcanal, idUsuarioDestino goes out as idUsuDestino, and grupoDestino is
                // sent as Grupo with the value True or False.
                var uri = new Uri(string.Format("{0}MensagensNovo/listarMensagens?JSON&token={1}&escola={2}&Tipo={3}&idcanal={4}&codigoOrigem={5}&codigoDestino={6}&PAGINA=0&idUsuDestino={7}&Grupo={8}", APIInformation.UrlAcessoEducacionalWeb, token, escola, tipo, canal, codigo, codigoDestino, idUsuarioDestino, grupoDestino));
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

                        var _resultado = JsonConvert.DeserializeObject<List<MensagemModel>>(_response.Content.ReadAsStringAsync().Result);
                        if (_resultado == null)
                        {
                            throw new Exception("Nenhum boletim encontrado.");
                        }

                        // As in the other list calls, an expired session shows up only on element
                        // 0.
                        if (_resultado[0].tokenValido == false)
                        {
                            throw new Exception("Sessão expirada. Faça login novamente.");
                        }

                        // Only messages whose codigoDestino equals codigo are incoming for this
                        // user; messages sent by codigo are not marked.
                        var mensagensParaMim = _resultado.Where(m => m.codigoDestino == codigo).ToList();

                        // Each unread incoming message gets its own gravarLido request, one after
                        // another, so n unread messages cost n extra round trips. A failure on any
                        // of them aborts the whole call, and the conversation is not returned.
                        foreach (var mensagem in mensagensParaMim)
                        {
                            if (mensagem.lido == false)
                            {
                                var uriLer = new Uri(string.Format("{0}MensagensNovo/gravarLido?JSON&token={1}&escola={2}&codigoDestino={3}&lista={4}", APIInformation.UrlAcessoEducacionalWeb, token, escola, mensagem.codigoDestino, mensagem.idMensagemDestino));
                                // The marking requests reuse _client while the outer response is
                                // still open; each reply is disposed at the end of its own using
                                // block.
                                using (var _response2 = await _client.GetAsync(uriLer))
                                {
                                    if (!_response2.IsSuccessStatusCode)
                                    {
                                        switch (_response2.StatusCode)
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

                                    // The reply is a single GravarLidoModel, and its retorno flag
                                    // must be true; false is treated as a failure of the whole
                                    // load.
                                    var _resultadoLeitura = JsonConvert.DeserializeObject<GravarLidoModel>(_response2.Content.ReadAsStringAsync().Result);

                                    if (!_resultadoLeitura.retorno)
                                    {
                                        throw new Exception("Erro ao buscar informação no servidor");
                                    }
                                }
                            }
                        }

                        // The full deserialized conversation is returned, including messages sent
                        // by codigo. The lido values on these objects are not updated after the
                        // marking requests.
                        return _resultado;

                    }
                }
            }
            catch (Exception e)
            {
                UserDialogs.Instance.Alert(e.Message, "Atenção", "OK");
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Sends a message through a GET request. The message text is escaped in the query string,
        /// so characters such as '&amp;', '#' or '+' reach the server unchanged.
        /// </summary>
        public async Task<MensagemRetornoModel> GravarMensagem(string token, string escola, string codigo, int codigoDestino, int idUsuarioOrigem, int idUsuarioDestino, string tipo, int canal, string mensagem, bool grupoDestino, string turma)
        {
            try
            {
                // mensagem is the only value passed through Uri.EscapeDataString. grupoDestino is
                // written as True or False, and the two user ids go out as idUsuarioOrigem and
                // idUsuDestino.
                var uri = new Uri(string.Format("{0}MensagensNovo/gravarMensagem?token={1}&escola={2}&Tipo={3}&idcanal={4}&codigoOrigem={5}&codigoDestino={6}&idUsuarioOrigem={7}&idUsuDestino={8}&mensagem={9}&grupo={10}&turma={11}", APIInformation.UrlAcessoEducacionalWeb, token, escola, tipo, canal, codigo, codigoDestino, idUsuarioOrigem, idUsuarioDestino, Uri.EscapeDataString(mensagem), grupoDestino, turma));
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

                        // The reply is one MensagemRetornoModel and is returned without a
                        // tokenValido check.
                        var _resultado = JsonConvert.DeserializeObject<MensagemRetornoModel>(_response.Content.ReadAsStringAsync().Result);
                        if (_resultado == null)
                        {
                            throw new Exception("Nenhum boletim encontrado.");
                        }

                        return _resultado;

                    }
                }
            }
            catch (Exception e)
            {
                // Alert and rethrow keep the original message, as in the other chat methods.
                UserDialogs.Instance.Alert(e.Message, "Atenção", "OK");
                throw new Exception(e.Message);
            }


        }

        /// <summary>
        /// Returns one rebuilt entry per element of the reply, with existe derived from
        /// totalNaoLidas. For example, an element with totalNaoLidas 3 gives existe true, and one
        /// with 0 gives existe false.
        /// </summary>
        public async Task<List<NotificacoesModel>> BuscarNotificacoes(string token, string escola, string codigo)
        {
            // The list is created before the try but is returned only on success; any failure
            // rethrows.
            List<NotificacoesModel> notificacoes = new List<NotificacoesModel>();
            try
            {
                var uri = new Uri(string.Format("{0}MensagensNovo/listarNotificacoes?token={1}&escola={2}&codigo={3}", APIInformation.UrlAcessoEducacionalWeb, token, escola, codigo));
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

                        // Only totalNaoLidas and tokenValido are copied from each reply element.
                        // tokenValido is carried over but not checked in this method.
                        foreach (var resultado in JsonConvert.DeserializeObject<List<NotificacoesModel>>(_response.Content.ReadAsStringAsync().Result))
                        {
                            notificacoes.Add(new NotificacoesModel()
                            {
                                existe = (resultado.totalNaoLidas > 0),
                                totalNaoLidas = resultado.totalNaoLidas,
                                tokenValido = resultado.tokenValido
                            });
                        }

                        return notificacoes;
                    }
                }
            }
            catch (Exception e)
            {
                UserDialogs.Instance.Alert(e.Message, "Atenção", "OK");
                throw new Exception(e.Message);
            }
        }
    }
}
