public static class GameAnalyticsHelper
{
   public const string TestGroupPattern = "_TestGroup[A-F]";

   /// <summary>
   /// Replaces any existing "_TestGroupA".."_TestGroupF" suffix in the build string, or appends
   /// one; TestGroup.None strips the suffix, e.g. "1.2_TestGroupB" becomes "1.2".
   /// </summary>
   public static void UpdateTestGroup(TestGroup testGroup)
   {
      string currentBuild = GA.SettingsGA.Build;
      string testGroupSuffix = (testGroup == TestGroup.None) ? string.Empty : "_TestGroup" + testGroup;

      // Group is already set but we need to switch to a new one.
      if (System.Text.RegularExpressions.Regex.Matches( currentBuild, TestGroupPattern ).Count > 0)
      {
         currentBuild = System.Text.RegularExpressions.Regex.Replace( currentBuild, TestGroupPattern, testGroupSuffix );
      }
      else // Group is not set yet.  Append the correct one.
      {
         currentBuild += testGroupSuffix;
      }
      
      GA.SettingsGA.Build = currentBuild;
   }
}
