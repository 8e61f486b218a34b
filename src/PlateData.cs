/// <summary>
/// A car's number plate data.
/// </summary>
public class PlateData {
}
