/*
 * The nested shape that Aulas walks: one ListaAulasModel per day, each SVC entry holding
 * salaVirtual and aulas lists, and any of these lists may be null.
 */
using System;
using System.Collections.Generic;

namespace JaldeRia.Models
{
    /// <summary>
    /// One day of virtual-classroom content (SVC = SalaVirtualConteudo).
    /// </summary>
    public class ListaAulasModel
    {
        public DateTime Data { get; set; }
        public List<SalaVirtualConteudoModel> SVC { get; set; }
    }

    public class SalaVirtualConteudoModel
    {
        public List<SalaVirtualModel> salaVirtual { get; set; }
        public List<AulaModel> aulas { get; set; }
    }

    public class AulaModel
    {
        public bool tokenValido { get; set; }
        /// <summary>
        /// Aulas skips any lesson whose disciplina is null, and shows the disciplina of the others
        /// as the row's text.
        /// </summary>
        public string disciplina { get; set; }
        public string tarefa { get; set; }
        public string conteudo { get; set; }
    }
}
