namespace EZCameraShake
{
    /// <summary>
    /// Describes the current state of shaking of a <see cref="CameraShaker"/>.
    /// </summary>
    public enum CameraShakeState
    {
        FadingIn,
        FadingOut,
        Sustained,
        Inactive
    }
}
