/*
 * Holds the player's health between scenes, starting at 100.
 */
namespace Code.Gameplay
{
    public class HealthContainer : IHealthContainer
    {
        public int Health { get; set; } = 100;
    }
}
