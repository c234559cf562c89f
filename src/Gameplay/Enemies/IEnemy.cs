/*
 * A shared damage call with no amount; each implementer decides how much health a hit takes.
 */
namespace Code.Gameplay.Enemies
{
    public interface IEnemy
    {
        void TakeDamage();
    }
}
