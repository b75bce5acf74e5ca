/*
 * Counts every left mouse button release as one main-menu click in the statistics facade.
 */
using UnityEngine;

public class StatisticsFacadeTest_ClickLogger : MonoBehaviour {
	void Update () {
		if(Input.GetMouseButtonUp(0)) {
			Facades<StatisticsFacade>.Instance.modifyStat("mainMenu", "clicks", 1f);
		}
	}
}
