/// <summary>
/// Kind of value a config entry holds; a texture value is a Resources path.
/// </summary>
public class DataChunk
{
	public enum DataType { FloatType, IntType, StringType, TextureType }
}
