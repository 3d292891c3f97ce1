namespace FendaVia.Em2s.Configuration;

/// <summary>
/// A configuration version. Id is null for a version not added yet; the other details are in
/// <see cref="AdditionalInfo"/> and are also read through the properties below.
/// </summary>
public record ConfigurationVersionInfo(int? Id, int? PreviousId, string Name, DateTime StartDate, ConfigurationVersionAdditionalInfo AdditionalInfo)
{
    public DateTime? EndDate => this.AdditionalInfo.EndDate;

    public string Description => this.AdditionalInfo.Description;

    public bool IsLinkedToSimulations => this.AdditionalInfo.IsLinkedToSimulations;

    public DateTime LastChangesTime => this.AdditionalInfo.LastChangesTime;

    public DateTime LastAutoConfigurationTime => this.AdditionalInfo.LastAutoConfigurationTime;

    public DateTime? LastValidationTime => this.AdditionalInfo.LastValidationTime;

    public bool SaveAllEntitiesRequired => this.AdditionalInfo.SaveAllEntitiesRequired;

    public string? UserId => this.AdditionalInfo.UserId;
}
