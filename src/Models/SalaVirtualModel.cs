/*
 * Virtual-room item: Aulas shows nomeDisciplina and the prazo text and opens url; prazoDateTime
 * holds a DateTime.
 */
using System;

namespace JaldeRia.Models
{
    public class SalaVirtualModel
    {
        public string nomeDisciplina { get; set; }
        public string prazo { get; set; }
        public DateTime prazoDateTime { get; set; }
        public string url { get; set; }
        public bool tokenValido { get; set; }
    }
}
