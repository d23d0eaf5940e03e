using UnityEngine;

using StackPuzzle;

public class LeaderBoardHandler : Singleton<LeaderBoardHandler> {
	public enum AchievmentTypes {
		SCORE,
		LEVEL_UNLOCK,
		NEW_LEVEL,
		FIRST_LINE
	}

	// One a mode, in the order of SpawnControllerType.
	private static readonly string[] leaderboards = {
		GPGSIds.leaderboard_top_players_standard,
		GPGSIds.leaderboard_top_players_survival,
		GPGSIds.leaderboard_top_players_time_trial,
		GPGSIds.leaderboard_top_players_brick_pick
	};

	private static readonly int[] achievmentScores = { 500, 1000, 1500, 2500, 5000, 10000 };

	private static readonly string[] scoreAchievments = {
		GPGSIds.achievement_score_500_reached,
		GPGSIds.achievement_score_1000_reached,
		GPGSIds.achievement_score_1500_reached,
		GPGSIds.achievement_score_2500_reached,
		GPGSIds.achievement_score_5000_reached,
		GPGSIds.achievement_score_10000_reached__jengris_king
	};

	private static readonly string[] levelAchievments = {
		null,
		GPGSIds.achievement_survival_mode_unlocked,
		GPGSIds.achievement_time_trial_mode_unlocked,
		GPGSIds.achievement_brick_pick_mode_unlocked
	};

	public void SignIn() {
		Social.localUser.Authenticate((bool success) => {
		});
	}

	public void UnlockAchievment(AchievmentTypes type, int score = 0, int level = 0) {
		if (!Social.localUser.authenticated) {
			return;
		}

		switch (type) {
		case AchievmentTypes.SCORE:
			Social.ReportScore(score, leaderboards[(int)DataManager.Instance.CurrentSpawnControllerType], (bool success) => {
			});
			for (int i = 0; i < achievmentScores.Length; i++) {
				if (score >= achievmentScores[i]) {
					ReportAchievment(scoreAchievments[i]);
				}
			}
			break;
		case AchievmentTypes.LEVEL_UNLOCK:
			ReportAchievment(levelAchievments[level]);
			break;
		case AchievmentTypes.NEW_LEVEL:
			ReportAchievment(GPGSIds.achievement_new_level_reached);
			break;
		case AchievmentTypes.FIRST_LINE:
			ReportAchievment(GPGSIds.achievement_first_line_removed);
			break;
		}
	}

	private void ReportAchievment(string id) {
		Social.ReportProgress(id, 100.0, (bool success) => {
		});
	}

	public void ShowAchievments() {
		Social.ShowAchievementsUI();
	}

	public void TryShowLeaderboard() {
		if (Social.localUser.authenticated) {
			Social.ShowLeaderboardUI();
		} else {
			Social.localUser.Authenticate((bool success) => {
				if (success) {
					Social.ShowLeaderboardUI();
				}
			});
		}
	}
}
