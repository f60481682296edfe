/*
 * Declares an empty internal class with only a constructor.
 */
namespace EcEniEngine
{
    internal class EcTemplate
    {
        public EcTemplate()
        {
        }

    }
}
