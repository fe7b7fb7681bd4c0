/*
 * Plain data holder for one highlighted item, with its text, link, file, order, display mode,
 * access flags and a deadline kept both as a DateTime and as a string.
 */
using System;

namespace JaldeRia.Models
{
    public class DestaquesModel
    {
        public string titulo { get; set; }
        public string conteudo { get; set; }
        public string texto { get; set; }
        public string link { get; set; }
        public string arquivo { get; set; }
        public bool tokenValido { get; set; }
        public int ordem { get; set; }
        public string url { get; set; }
        public Boolean acesso { get; set; }
        public string mensagem { get; set; }

        public int modoExibicao { get; set; }
        /// <summary>
        /// The two deadline properties are separate, and nothing here keeps them in step, so code
        /// that sets one must set the other itself.
        /// </summary>
        public DateTime prazoTerminoDateTime { get; set; }
        public string prazoTermino { get; set; }
    }
}
