/*
 * Defines ten codes, implicitly numbered from 0 for AUL to 9 for CAV.
 */
namespace JaldeRia.Enums
{
    public enum Menu
    {
        AUL,
        FLT,
        OCO,
        NOP,
        BOL,
        COM,
        MSG,
        FIN,
        ESC,
        CAV
    }
}
