/*
 * The nested shape of one timeline day, each TimeLineModel mixing lists with plain text fields.
 */
using System;
using System.Collections.Generic;

namespace JaldeRia.Models
{
    /// <summary>
    /// One day of the home timeline.
    /// </summary>
    public class ListaComunicadosModel
    {
        public DateTime Data { get; set; }
        public List<TimeLineModel> TimeLine { get; set; }
    }

    public class TimeLineModel
    {
        public List<Boletos> boletosAVencer { get; set; }
        /// <summary>
        /// boletosVencidos, DisciplinasFatas and aulas are single strings, while the other members
        /// are lists of records.
        /// </summary>
        public string boletosVencidos { get; set; }
        public string DisciplinasFatas { get; set; }
        public List<SalaVirtualModel> salaVirtual { get; set; }
        public List<ComunicadosModel> comunicados { get; set; }
        public List<OcorrenciasModel> ocorrencias { get; set; }
        public string aulas { get; set; }
    }
}
