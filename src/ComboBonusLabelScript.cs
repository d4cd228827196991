using UnityEngine;

/// <summary>
/// The label of the combo bonus beside the combo bar (the fight holds it; it shows what its label
/// holds).
/// </summary>
public class ComboBonusLabelScript : MonoBehaviour
{
}
