/*
 * Loads style entries for a numeric CSS code from the separate service at
 * APIInformation.UrlAcessoUnaEducacao. Unlike the educational web calls, it authenticates with a
 * fixed request header named and valued by APIInformation.Chave and Valor, and it sends no user
 * token. Every failure, including network errors, failing status codes and a null body, becomes
 * one generic exception, and no alert is shown.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using JaldeRia.API;

namespace JaldeRia.API
{
    public class APICss
    {

        public async Task<List<Models.CSSModel>> BuscarCSS(int codigoCss)
        {
            try
            {
                // The code is appended as a path segment, not as a query parameter.
                var uri = new Uri($"{APIInformation.UrlAcessoUnaEducacao}/api/css/BuscarCSS/{codigoCss}");


                using (var _client = new HttpClient())
                {

                    // The header goes into this client's defaults, so it applies to the single
                    // request made with it.
                    _client.DefaultRequestHeaders.Add(APIInformation.Chave, APIInformation.Valor);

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

                        var json = JsonConvert.DeserializeObject<List<Models.CSSModel>>(response.Content.ReadAsStringAsync().Result);


                        if (json == null)
                        {
                            // This exception type and message are replaced by the catch below.
                            throw new UnauthorizedAccessException("CSS não encontrado.");
                        }

                        return json;



                    }

                }

            }
            catch (Exception)
            {
                // The original exception is not attached, so callers cannot tell a missing CSS
                // from a connection or status error.
                throw new Exception("Erro ao buscar informação do CSS");
            }


        }
    }
}
