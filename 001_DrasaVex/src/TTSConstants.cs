/*
 * Names the three prompt tiers; Low is 0 and High is 2.
 */
namespace DrasaVex
{
    public static class TTSConstants
    {
        public enum Priority
        {
            Low,
            Medium,
            High            
        }
    }
}
