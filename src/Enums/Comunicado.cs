/*
 * Gives three kinds explicit values 1 to 3, so zero matches no member.
 */
namespace JaldeRia.Enums
{
    public enum Comunicado
    {
        Comunicado = 1,
        Ocorrencia = 2,
        Falta = 3
    }
}
