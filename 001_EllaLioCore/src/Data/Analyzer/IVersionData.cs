namespace EllaLio.Core.Data.Analyzer
{
	/// <summary>
	/// Version data an analyzer reports (VComVersionDataT, K1VComVersionDataT): who made it, its family
	/// and whether the protocol matches.
	/// </summary>
	public interface IVersionData
	{
		DEALER_ENUM Dealer { get; }
		PRODUCT_FAMILY_ENUM FamilyRoot { get; }
		e_VersionDataValidation Validation { get; }
		byte RecordVersion { get; }
		byte PlantVersion { get; }
	}
}
