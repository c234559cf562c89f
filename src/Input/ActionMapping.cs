/*
 * Names the input action maps that the input service can enable or disable.
 */
namespace Code.Input
{
    public enum ActionMapping
    {
        MainMenu,
        Gameplay,
        UI
    }
}
