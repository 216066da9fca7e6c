namespace TalnoVo.Controls
{
    /// <summary>
    /// When <see cref="SetProperty{T}(ref T, T)"/> does not detect a change
    /// in Equality<typeparamref name="T"/>.Default, we need to force the change 
    /// event when a same-value is assigned to this property.
    /// </summary>
    public interface IPropertyChangedForcable
    {
        /// <summary>
        /// Raises the Value change notification even when the assigned value equals the current
        /// one.
        /// </summary>
        void ForceValuePropertyChanged();
    }
}
