/*
 * Shows the current damage one digit per label, least significant first: 405 puts "5", "0", "4" in
 * labels 0 to 2 and hides the rest. Each shown digit moves the grid 30 units right, and zero
 * damage shows a single "0". The total label shows total plus cur.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaidResultPanel : MonoBehaviour
{
	public UIGrid grid;
	public List<UILabel> totalDamageLabel;
	public UILabel totalSavedDamagelabel;

	public void SetDamage(long cur, long total)
	{
		long damage = cur;

		for (int i = 0; i < totalDamageLabel.Count; ++i)
		{
			if (damage > 0)
			{
				totalDamageLabel[i].text = (damage % 10).ToString();
				grid.transform.localPosition = new Vector3(grid.transform.localPosition.x + 30, grid.transform.localPosition.y, grid.transform.localPosition.z);
				damage /= 10;
			}
			else
			{
				totalDamageLabel[i].gameObject.SetActive(false);
			}
		}

		if (cur <= 0)
		{
			totalDamageLabel[0].text = "0";
			grid.transform.localPosition = new Vector3(grid.transform.localPosition.x + 30, grid.transform.localPosition.y, grid.transform.localPosition.z);
			totalDamageLabel[0].gameObject.SetActive(true);
		}

		totalSavedDamagelabel.text = (total + cur).ToString();

		gameObject.SetActive(true);
	}
}
