/// <summary>
/// An entry of the avatar picker: a preset avatar, or the player's own uploaded image.
/// </summary>
public enum TypeAvatar
{
    Preset,
    Upload
}
