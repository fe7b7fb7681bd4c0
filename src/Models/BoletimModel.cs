using System.Collections.Generic;

namespace JaldeRia.Models
{
    /// <summary>
    /// Report card of one term: column headers (componentes), one row per subject (disciplinas)
    /// and the terms for the carousel (fases).
    /// </summary>
    public class BoletimModel
    {
        public bool tokenValido { get; set; }
        public List<FaseModel> fases { get; set; }
        public List<ComponenteBoletimModel> componentes { get; set; }
        public List<DisciplinaBoletimModel> disciplinas { get; set; }
    }

    public class ComponenteBoletimModel
    {
        public string componente { get; set; }
    }

    public class DisciplinaBoletimModel
    {
        public string descricao { get; set; }
        public List<ValorBoletimModel> valores { get; set; }
    }

    public class ValorBoletimModel
    {
        public string valor { get; set; }
    }
}
