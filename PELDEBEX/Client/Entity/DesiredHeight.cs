namespace PELDEBEX.Client.Entity
{
    /// <summary>Raised by an editor list when the height it needs changes (kept from IUIElement.cs, which
    /// stays out of the build: UIElement.cs holds the fuller IUIElement).</summary>
    public delegate void DesiredHeightChangedDelegate(object sender, int height);
}
