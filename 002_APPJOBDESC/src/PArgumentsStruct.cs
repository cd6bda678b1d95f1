/// <summary>
/// One parsed flag and the token that followed it, or empty.
/// </summary>
public struct PArgumentsStruct
{
    public string cmd;
    public string arg;
}
