namespace Foundation
{
    /// <summary>
    /// How often a user is sent e-mail.
    /// </summary>
    public class FrequencyData
    {
        public FrequencyData Clone()
        {
            return (FrequencyData)MemberwiseClone();
        }
    }
}
