/// <summary>
/// Kinds of moving piece, with None as the default value.
/// </summary>
public enum PuckType
{ 
    None,
    Puck,
    Striker,
}
