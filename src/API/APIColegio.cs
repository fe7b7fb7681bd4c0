/*
 * Looks up a school's information by its code on the service at
 * APIInformation.UrlAcessoUnaEducacao, sending a request header whose name and value come from
 * APIInformation. Unlike the other API classes here, it shows no dialog: every failure, including
 * its own checks, is wrapped in an Exception with a fixed message and the original as
 * InnerException, which holds the actual reason.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using JaldeRia.Models;
using Newtonsoft.Json;

namespace JaldeRia.API
{
    public class APIColegio
    {
        public async Task<ColegioModel> BuscarInformacaoColegio(string escola)
        {
            try
            {
                // A null code fails before any request is made.
                if (escola == null)
                {
                    throw new System.UnauthorizedAccessException("Informe o código do colégio");
                }

                // The base URL is followed by /api/..., and the school code goes in as a path
                // segment, not a query parameter.
                var uri = new Uri(string.Format("{0}/api/colegio/BuscarEscola/{1}", APIInformation.UrlAcessoUnaEducacao, escola));
                using (var _client = new HttpClient())
                {
                    // The header is set on this client's defaults, so it goes with the single
                    // request below.
                    _client.DefaultRequestHeaders.Add(APIInformation.Chave, APIInformation.Valor);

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

                        var _resultado = JsonConvert.DeserializeObject<ColegioModel>(_response.Content.ReadAsStringAsync().Result);
                        if (_resultado == null)
                        {
                            // A null deserialization is reported as not found, then wrapped by the
                            // catch like every other failure.
                            throw new System.UnauthorizedAccessException("Informação não encontrada.");
                        }

                        return _resultado;

                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Erro ao buscar informação do colegio", e);
            }
        }
    }
}
