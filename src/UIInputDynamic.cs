/// <summary>
/// The chat's text input: an NGUI input field.
/// </summary>
public class UIInputDynamic : UIInput
{
}
