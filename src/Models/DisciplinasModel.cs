namespace JaldeRia.Models
{
    /// <summary>
    /// Reply of listarDisciplinasAluno; no field of it is read.
    /// </summary>
    public class DisciplinasModel
    {
    }
}
