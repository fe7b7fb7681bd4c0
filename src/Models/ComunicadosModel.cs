/*
 * Announcement with titulo, url and a DateTime date, listed per day in TimeLineModel.comunicados.
 */
using System;

namespace JaldeRia.Models
{
    public class ComunicadosModel
    {
        public string codigo { get; set; }
        public string titulo { get; set; }
        public DateTime dataDateTime { get; set; }
        public string url { get; set; }
        public bool tokenValido { get; set; }
    }
}
