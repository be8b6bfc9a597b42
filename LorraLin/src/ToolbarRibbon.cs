/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
namespace LorraLin
{
    public class ToolbarRibbon
    {
        public ToolbarRibbon()
        {
        }
    }
}
