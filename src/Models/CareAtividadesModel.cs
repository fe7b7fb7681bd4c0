/*
 * Plain data classes with no logic: a container holds a list of activities, each activity carries
 * text fields and its own list of attached files, and each file has a type, a URL and a code.
 */
using System.Collections.Generic;
namespace JaldeRia.Models
{
    public class CareAtividadesModel
    {
        public List<Atividades> Atividades
        {
            get;
            set;
        }
    }
    public class Atividades
    {
        public string ativid_nome { get; set; }
        public string ativid_urlImagem { get; set; }
        public string codAtivid { get; set; }
        /// <summary>
        /// Date and time stay as separate strings, so no parsing or format check happens in these
        /// classes.
        /// </summary>
        public string data { get; set; }
        public string hora { get; set; }
        public string observacao_aluno { get; set; }
        public string observacao_turma { get; set; }
        public List<Arquivos> arquivos { get; set; }

    }

    public class Arquivos
		{
        public string arquivo_tipo { get; set; }
        public string arquivo_url { get; set; }
        public string codAtividArquivo { get; set; }
    }
}
