namespace JaldeRia.Models
{
    /// <summary>
    /// A school term; Image is filled in by the app, not sent by the server.
    /// </summary>
    public class FaseModel
    {
        public string fase { get; set; }
        public string descricao { get; set; }
        public string Image { get; set; }
    }
}
