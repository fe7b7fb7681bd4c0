/*
 * Partial-grades reply: subjects with their assessments, plus the list of terms.
 */
using System.Collections.Generic;

namespace JaldeRia.Models
{
    public class NotasParciaisModel
    {
        public bool tokenValido { get; set; }
        public List<Disciplina> disciplinas { get; set; }
        public List<FaseModel> fases { get; set; }
    }
}
