/*
 * Signs a user in to a school on the educational web API and returns the deserialized login
 * result. It is the only call in these classes that escapes its inputs: login and password go
 * through Uri.EscapeDataString, while escola is inserted as is. Every failure is rethrown as
 * UnauthorizedAccessException with the original as its inner exception, and no alert is shown.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using JaldeRia.API;
using JaldeRia.Models;

namespace JaldeRia.API
{
    public class APILogin
    {
        public async Task<LoginModel> Login(string escola, string login, string senha)
        {
            try
            {
                // Escaping keeps special characters in the credentials from splitting the query; a
                // password a&b is sent as a%26b. The credentials are sent in the query string of a
                // GET request.
                var uri = new Uri($"{APIInformation.UrlAcessoEducacionalWeb}Acess/Login/json?escola={escola}&login={Uri.EscapeDataString(login)}&senha={Uri.EscapeDataString(senha)}");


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

                        var json = JsonConvert.DeserializeObject<LoginModel>(response.Content.ReadAsStringAsync().Result);


                        if (json == null)
                        {
                            // The catch wraps this exception too. Callers see Erro ao buscar
                            // login, with this message in the inner exception.
                            throw new UnauthorizedAccessException("Login não encontrado.");
                        }

                        // There is no tokenValido check; the model is passed on with whatever
                        // fields the server filled.
                        return json;

                    }

                }

            }
            catch (Exception e)
            {
                throw new UnauthorizedAccessException("Erro ao buscar login", e);
            }


        }
    }
}
