/// <summary>
/// Ten members take the values zero to nine in declaration order.
/// </summary>
public enum SoundSubject
{
    Dirt,
    Sand,
    Water,
    Rock,
    Tree,
    Wood,
    Animal,
    Structure,
    Ice,
    Snow
}
