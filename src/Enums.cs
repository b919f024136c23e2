/// <summary>
/// Kinds of surface or object a sound can be chosen for.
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

/// <summary>
/// Screens and popups the game can be showing.
/// </summary>
public enum ScreenStates
{
    World,
    VIPPopup,
    NoPlaysPopup,
    Reward,
    Game,
    Decoration
}
