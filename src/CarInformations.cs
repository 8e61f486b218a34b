/// <summary>
/// The player's car choice.
/// </summary>
public static class CarInformations
{
	/// <summary>
	/// The selected car: the body model saved by the garage, as SelectedCar2 loads it.
	/// </summary>
	public static string GetSelectedCarID ()
	{
		return PlayerPrefsWrapper.GetString ("car_body_model", string.Empty);
	}
}
