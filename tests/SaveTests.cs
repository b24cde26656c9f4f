using Xunit;

namespace Tests
{
    public class SaveTests : GameTest
    {
        [Fact]
        public void SecureValuesRoundTripAndAnEditedValueReadsAsItsDefault()
        {
            SecurePlayerPrefs.SetInt("i", 7);
            SecurePlayerPrefs.SetFloat("f", 1.5f);
            SecurePlayerPrefs.SetString("s", "gold");
            Assert.Equal(7, SecurePlayerPrefs.GetInt("i", -1));
            Assert.Equal(1.5f, SecurePlayerPrefs.GetFloat("f", -1f));
            Assert.Equal("gold", SecurePlayerPrefs.GetString("s", "none"));

            UnityEngine.PlayerPrefs.SetInt("i", 8);
            UnityEngine.PlayerPrefs.SetFloat("f", 2.5f);
            UnityEngine.PlayerPrefs.SetString("s", "silver");
            Assert.Equal(-1, SecurePlayerPrefs.GetInt("i", -1));
            Assert.Equal(-1f, SecurePlayerPrefs.GetFloat("f", -1f));
            Assert.Equal("none", SecurePlayerPrefs.GetString("s", "none"));
        }

        [Fact]
        public void LevelProgressIsKeptPerLevelName()
        {
            LevelInfo level = new LevelInfo { name = "Roll" };
            LevelInfo same = new LevelInfo { name = "Roll" };
            level.Played = true;
            level.Completed = true;
            level.BestTime = 4.25f;
            level.Award = LevelInfo.AwardType.Silver;
            Assert.True(same.Played && same.Completed);
            Assert.Equal(4.25f, same.BestTime);
            Assert.Equal(LevelInfo.AwardType.Silver, same.Award);
            Assert.Equal(LevelInfo.AwardType.None, new LevelInfo { name = "Other" }.Award);
        }
    }
}
