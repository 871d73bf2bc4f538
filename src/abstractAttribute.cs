/// <summary>
/// Named by the scripts' using static directives; it holds nothing yet.
/// </summary>
public class abstractAttribute
{
}
