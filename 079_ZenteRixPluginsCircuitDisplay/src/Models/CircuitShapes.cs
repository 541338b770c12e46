/*
 * Three circuit shapes with explicit underlying values 0, 1 and 2.
 */
namespace ZenteRix.Plugins.CircuitDisplay.Models
{
    enum CircuitShapes
    {
        Circle = 0,

        FigureOfEight = 1,

        Open = 2
    }
}
