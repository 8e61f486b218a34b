using UnityEngine;

/// <summary>
/// A number plate: shows its area, code and number. The statics are the local player's own plate.
/// </summary>
public class NumberPlateSetter : MonoBehaviour {
	public static string player_Area_plate = string.Empty;

	public static string player_code_plate = string.Empty;

	public static string player_number_plate = string.Empty;

	public UILabel areaLabel;

	public UILabel codeLabel;

	public UILabel numberLabel;

	public void SetPlate (string area, string code, string number) {
		areaLabel.text = area;
		codeLabel.text = code;
		numberLabel.text = number;
	}
}
