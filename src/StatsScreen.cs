/*
 * Statistics panel that refreshes its four lifetime totals from PlayerDataFacade whenever the flow
 * moves to MainMenu. After each refresh the action button needs two presses: the first sets
 * _signedIn and the second follows the Leaderboard link.
 */
using UnityEngine;

public class StatsScreen : MonoBehaviour
{
    public GUIEd_Object totalScore;
    public GUIEd_Object totalPickups;
    public GUIEd_Object totalEnemyKills;
    public GUIEd_Object totalPlayTime;

    public string signInIcon;
    public string leaderboardIcon;

    private bool _signedIn;

    private void OnLocationChange(string[] args)
    {
        if (args[0] == "MainMenu")            // HACK
        {
            _signedIn = false;

            PlayerDataFacade statistics = Facades<PlayerDataFacade>.Instance;

            totalScore._object.guiText = statistics.totalxp.ToString("N0");
            totalPickups._object.guiText = statistics.GetCumulativePickupsForAll().ToString("N0");
            totalEnemyKills._object.guiText = statistics.GetCumulativeKillsForAll().ToString("N0");
            totalPlayTime._object.guiText = statistics.GetCumulativeTimeReadable();
        }
    }

    private void Update()
    {
    }

    private void OnActionButton()
    {
        // Once the flag is set, every further press follows the link until the next MainMenu
        // refresh clears it.
        if (_signedIn)
        {
            Facades<FlowFacade>.Instance.FollowLink("Leaderboard");
        }
        else
        {
            _signedIn = true;
        }
    }
}
