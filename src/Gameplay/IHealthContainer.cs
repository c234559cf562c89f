/*
 * A readable and writable health count, registered with the DI container at startup.
 */
namespace Code.Gameplay
{
    public interface IHealthContainer
    {
        int Health { get; set; }
    }
}
