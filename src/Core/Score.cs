/*
 * Immutable pair of a level id and its points, saved and read back as two ints.
 */
namespace Core
{
    public class Score
    {
        private readonly int levelId;
        private readonly int totalScore;

        public Score(int levelId, int totalScore)
        {
            this.levelId = levelId;
            this.totalScore = totalScore;
        }

        public int GetLevelId()
        {
            return levelId;
        }

        public int GetTotalScore()
        {
            return totalScore;
        }
    }
}
