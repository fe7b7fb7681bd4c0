/*
 * Student record: codigo, nome, foto, etapa, curso and turma, all as text, plus the tokenValido
 * flag.
 */
namespace JaldeRia.Models
{
    public class AlunoModel
    {
        public string codigo { get; set; }
        public string nome { get; set; }
        public string foto { get; set; }
        public string etapa { get; set; }
        public string curso { get; set; }
        public string turma { get; set; }
        public bool tokenValido { get; set; }
    }
}
