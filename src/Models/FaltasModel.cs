/*
 * Absence record with faltas and disciplina as text, a DateTime date, plus tarefa, conteudo and
 * tokenValido.
 */
using System;

namespace JaldeRia.Models
{
    public class FaltasModel
    {
        public string faltas { get; set; }
        public string disciplina { get; set; }
        public DateTime dataDateTime { get; set; }
        public string tarefa { get; set; }
        public string conteudo { get; set; }
        public bool tokenValido { get; set; }
    }
}
