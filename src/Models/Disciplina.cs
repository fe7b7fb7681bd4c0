/*
 * Subject with its nota as text; Notas binds descricao and nota into section headers.
 */
using System.Collections.Generic;

namespace JaldeRia.Models
{
    public class Disciplina
    {
        public string descricao { get; set; }
        public string nota { get; set; }
        public List<Avaliacao> avaliacoes { get; set; }
    }
}
