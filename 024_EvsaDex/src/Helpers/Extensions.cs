/*
 * Rounds a number up to the next multiple of 10 and leaves exact multiples unchanged.
 */
namespace EvsaDex.Helpers
{
    public class Extensions
    {
        public static double RoundToNearestMultiplier(double toRound)
        {
            // Works from the C# remainder: 23 gives 10 − 3 + 23 = 30, and 23.5 gives 30. Because
            // the remainder keeps the sign of the number, −23 gives 10 + 3 − 23 = −10.
            if ((toRound % 10) == 0)
                return toRound;
            else
                return 10 - (toRound % 10) + toRound;

        }

    }
}
