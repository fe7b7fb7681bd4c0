/*
 * Holds the base addresses, plus the header name and value, that the API classes read when they
 * build requests. The fields are static and writable, so changing one affects every later request.
 */
using System.Net.Http;
using Newtonsoft.Json;
using JaldeRia.API;

namespace JaldeRia.API
{
    public class APIInformation
    {
        public static string Chave = "API_KEYUNAEducacao";
        public static string Valor = "YOUR_API_KEY";

        public static string UrlAcessoLogotipo = "http://escola.example/logoescola/";
        public static string UrlAcessoEducacionalWeb = "http://api.escola.example/WebAPI/";
        public static string UrlAcessoUnaEducacao = "http://203.0.113.10/apicss";
        public static string UrlCareAtividades = "http://escola.example/care/atividades?";


    }
}
