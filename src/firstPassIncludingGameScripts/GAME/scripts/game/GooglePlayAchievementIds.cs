/// <summary>
/// Ten achievement id strings and two integer counts, all const; C# copies const values into every
/// assembly that uses them, so a changed value only reaches that code after it is rebuilt.
/// </summary>
public class GooglePlayAchievementIds
{
    public const string JACKPOT = "ACHIEVEMENT_ID_JACKPOT";
    public const string NO_PRIZE = "ACHIEVEMENT_ID_NO_PRIZE";
    public const string PASS_300 = "ACHIEVEMENT_ID_PASS_300";
    public const string TOTAL_DISTANCE_20K = "ACHIEVEMENT_ID_TOTAL_DISTANCE_20K";
    public const string COLLECT_COMPLETE_SET = "ACHIEVEMENT_ID_COLLECT_COMPLETE_SET";
    public const string RARE_COLLECTOR = "ACHIEVEMENT_ID_RARE_COLLECTOR";
    public const string HAT_COLLECTOR = "ACHIEVEMENT_ID_HAT_COLLECTOR";
    public const string QUITE_THE_COLLECTION = "ACHIEVEMENT_ID_QUITE_THE_COLLECTION";
    public const string LIVE_DANGEROUSLY = "ACHIEVEMENT_ID_LIVE_DANGEROUSLY";
    public const string MEGA_BOOST = "ACHIEVEMENT_ID_MEGA_BOOST";

    /// <summary>
    /// Plain int counts, kept apart from the id strings above.
    /// </summary>
    public const int QUITE_THE_COLLECTION_COUNT = 50;
    public const int LIVE_DANGEROUSLY_COUNT = 7;
}
