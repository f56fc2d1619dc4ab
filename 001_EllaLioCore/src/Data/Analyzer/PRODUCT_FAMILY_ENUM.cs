namespace EllaLio.Core.Data.Analyzer
{
	/// <summary> Definizioni delle famiglie di prodotti. </summary>
	public enum PRODUCT_FAMILY_ENUM : byte
	{
		/// <summary> Root, K0. </summary>
		PRODUCT_FAMILY_ROOT_K0 = 0,
		/// <summary> Alpha Sense, K0. </summary>
		PRODUCT_FAMILY_ALPHASENSE_K0,
		/// <summary> Root, K6. </summary>
		PRODUCT_FAMILY_ROOT_K6,
		/// <summary> Alpha Sense, K6. </summary>
		PRODUCT_FAMILY_ALPHASENSE_K6,
		/// <summary> Root, K10 V1. </summary>
		PRODUCT_FAMILY_POMX0x,
		/// <summary> Root, K5 V1 LUM. </summary>
		PRODUCT_FAMILY_ROOT_H20010,
		/// <summary> Root, K5 V1. </summary>
		PRODUCT_FAMILY_ROOT_H20020,
		/// <summary> Root, K5 V2. </summary>
		PRODUCT_FAMILY_ROOT_H20021,
		/// <summary> Root, K1 e K1/25hpa. </summary>
		PRODUCT_FAMILY_ROOT_K1 = 0xFF,
	};
}
