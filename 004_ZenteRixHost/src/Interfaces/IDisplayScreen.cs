/*
 * Exposes a screen's left, top, right and bottom edges as integers.
 */
namespace ZenteRix.Host.Interfaces;

public interface IDisplayScreen
{
    int Bottom { get; }

    int Left { get; }

    int Right { get; }

    int Top { get; }
}
