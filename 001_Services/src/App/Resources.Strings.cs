namespace App
{
	public static partial class Resources
	{
		/// <summary>
		/// Fixed texts of the country list: the ISO 3166 codes of the countries and the first row.
		/// </summary>
		public static class Strings
		{
			/// <summary>(Select a country)</summary>
			public static string SelectCountry => "(Select a country)";

			/// <summary>US</summary>
			public static string CountryUnitedStatesCode => "US";

			/// <summary>DE</summary>
			public static string CountryGermanyCode => "DE";

			/// <summary>NL</summary>
			public static string CountryNetherlandsCode => "NL";

			/// <summary>CA</summary>
			public static string CountryCanadaCode => "CA";

			/// <summary>GB</summary>
			public static string CountryUnitedKingdomCode => "GB";

			/// <summary>AF</summary>
			public static string CountryAfghanistanCode => "AF";

			/// <summary>AX</summary>
			public static string CountryAlandIslandsCode => "AX";

			/// <summary>AL</summary>
			public static string CountryAlbaniaCode => "AL";

			/// <summary>DZ</summary>
			public static string CountryAlgeriaCode => "DZ";

			/// <summary>AS</summary>
			public static string CountryAmericanSamoaCode => "AS";

			/// <summary>AD</summary>
			public static string CountryAndorraCode => "AD";

			/// <summary>AO</summary>
			public static string CountryAngolaCode => "AO";

			/// <summary>AI</summary>
			public static string CountryAnguillaCode => "AI";

			/// <summary>AQ</summary>
			public static string CountryAntarcticaCode => "AQ";

			/// <summary>AG</summary>
			public static string CountryAntiguaAndBarbudaCode => "AG";

			/// <summary>AR</summary>
			public static string CountryArgentinaCode => "AR";

			/// <summary>AM</summary>
			public static string CountryArmeniaCode => "AM";

			/// <summary>AW</summary>
			public static string CountryArubaCode => "AW";

			/// <summary>AU</summary>
			public static string CountryAustraliaCode => "AU";

			/// <summary>AT</summary>
			public static string CountryAustriaCode => "AT";

			/// <summary>AZ</summary>
			public static string CountryAzerbaijanCode => "AZ";

			/// <summary>BS</summary>
			public static string CountryBahamasCode => "BS";

			/// <summary>BH</summary>
			public static string CountryBahrainCode => "BH";

			/// <summary>BD</summary>
			public static string CountryBangladeshCode => "BD";

			/// <summary>BB</summary>
			public static string CountryBarbadosCode => "BB";

			/// <summary>BY</summary>
			public static string CountryBelarusCode => "BY";

			/// <summary>BE</summary>
			public static string CountryBelgiumCode => "BE";

			/// <summary>BZ</summary>
			public static string CountryBelizeCode => "BZ";

			/// <summary>BJ</summary>
			public static string CountryBeninCode => "BJ";

			/// <summary>BM</summary>
			public static string CountryBermudaCode => "BM";

			/// <summary>BT</summary>
			public static string CountryBhutanCode => "BT";

			/// <summary>BO</summary>
			public static string CountryBoliviaCode => "BO";

			/// <summary>BA</summary>
			public static string CountryBosniaAndHerzegovinaCode => "BA";

			/// <summary>BW</summary>
			public static string CountryBotswanaCode => "BW";

			/// <summary>BV</summary>
			public static string CountryBouvetIslandCode => "BV";

			/// <summary>BR</summary>
			public static string CountryBrazilCode => "BR";

			/// <summary>IO</summary>
			public static string CountryBritishIndianOceanTerritoryCode => "IO";

			/// <summary>BN</summary>
			public static string CountryBruneiDarussalamCode => "BN";

			/// <summary>BG</summary>
			public static string CountryBulgariaCode => "BG";

			/// <summary>BF</summary>
			public static string CountryBurkinaFasoCode => "BF";

			/// <summary>BI</summary>
			public static string CountryBurundiCode => "BI";

			/// <summary>KH</summary>
			public static string CountryCambodiaCode => "KH";

			/// <summary>CM</summary>
			public static string CountryCameroonCode => "CM";

			/// <summary>CV</summary>
			public static string CountryCapeVerdeCode => "CV";

			/// <summary>KY</summary>
			public static string CountryCaymanIslandsCode => "KY";

			/// <summary>CF</summary>
			public static string CountryCentralAfricanRepublicCode => "CF";

			/// <summary>TD</summary>
			public static string CountryChadCode => "TD";

			/// <summary>CL</summary>
			public static string CountryChileCode => "CL";

			/// <summary>CN</summary>
			public static string CountryChinaCode => "CN";

			/// <summary>CX</summary>
			public static string CountryChristmasIslandCode => "CX";

			/// <summary>CC</summary>
			public static string CountryCocoskeelingIslandsCode => "CC";

			/// <summary>CO</summary>
			public static string CountryColombiaCode => "CO";

			/// <summary>KM</summary>
			public static string CountryComorosCode => "KM";

			/// <summary>CG</summary>
			public static string CountryCongoCode => "CG";

			/// <summary>CD</summary>
			public static string CountryCongoRepublicCode => "CD";

			/// <summary>CK</summary>
			public static string CountryCookIslandsCode => "CK";

			/// <summary>CR</summary>
			public static string CountryCostaRicaCode => "CR";

			/// <summary>CI</summary>
			public static string CountryCoteIvoireCode => "CI";

			/// <summary>HR</summary>
			public static string CountryCroatiaCode => "HR";

			/// <summary>CU</summary>
			public static string CountryCubaCode => "CU";

			/// <summary>CY</summary>
			public static string CountryCyprusCode => "CY";

			/// <summary>CZ</summary>
			public static string CountryCzechRepublicCode => "CZ";

			/// <summary>DK</summary>
			public static string CountryDenmarkCode => "DK";

			/// <summary>DJ</summary>
			public static string CountryDjiboutiCode => "DJ";

			/// <summary>DM</summary>
			public static string CountryDominicaCode => "DM";

			/// <summary>DO</summary>
			public static string CountryDominicanRepublicCode => "DO";

			/// <summary>EC</summary>
			public static string CountryEcuadorCode => "EC";

			/// <summary>EG</summary>
			public static string CountryEgyptCode => "EG";

			/// <summary>SV</summary>
			public static string CountryElSalvadorCode => "SV";

			/// <summary>GQ</summary>
			public static string CountryEquatorialGuineaCode => "GQ";

			/// <summary>ER</summary>
			public static string CountryEritreaCode => "ER";

			/// <summary>EE</summary>
			public static string CountryEstoniaCode => "EE";

			/// <summary>ET</summary>
			public static string CountryEthiopiaCode => "ET";

			/// <summary>FK</summary>
			public static string CountryFalklandIslandsMalvinasCode => "FK";

			/// <summary>FO</summary>
			public static string CountryFaroeIslandsCode => "FO";

			/// <summary>FJ</summary>
			public static string CountryFijiCode => "FJ";

			/// <summary>FI</summary>
			public static string CountryFinlandCode => "FI";

			/// <summary>FR</summary>
			public static string CountryFranceCode => "FR";

			/// <summary>GF</summary>
			public static string CountryFrenchGuianaCode => "GF";

			/// <summary>PF</summary>
			public static string CountryFrenchPolynesiaCode => "PF";

			/// <summary>TF</summary>
			public static string CountryFrenchSouthernTerritoriesCode => "TF";

			/// <summary>GA</summary>
			public static string CountryGabonCode => "GA";

			/// <summary>GM</summary>
			public static string CountryGambiaCode => "GM";

			/// <summary>GE</summary>
			public static string CountryGeorgiaCode => "GE";

			/// <summary>GH</summary>
			public static string CountryGhanaCode => "GH";

			/// <summary>GI</summary>
			public static string CountryGibraltarCode => "GI";

			/// <summary>GR</summary>
			public static string CountryGreeceCode => "GR";

			/// <summary>GL</summary>
			public static string CountryGreenlandCode => "GL";

			/// <summary>GD</summary>
			public static string CountryGrenadaCode => "GD";

			/// <summary>GP</summary>
			public static string CountryGuadeloupeCode => "GP";

			/// <summary>GU</summary>
			public static string CountryGuamCode => "GU";

			/// <summary>GT</summary>
			public static string CountryGuatemalaCode => "GT";

			/// <summary>GG</summary>
			public static string CountryGuernseyCode => "GG";

			/// <summary>GN</summary>
			public static string CountryGuineaCode => "GN";

			/// <summary>GW</summary>
			public static string CountryGuineaBissauCode => "GW";

			/// <summary>GY</summary>
			public static string CountryGuyanaCode => "GY";

			/// <summary>HT</summary>
			public static string CountryHaitiCode => "HT";

			/// <summary>HM</summary>
			public static string CountryHeardIslandAndMcdonaldIslandsCode => "HM";

			/// <summary>HN</summary>
			public static string CountryHondurasCode => "HN";

			/// <summary>HK</summary>
			public static string CountryHongKongCode => "HK";

			/// <summary>HU</summary>
			public static string CountryHungaryCode => "HU";

			/// <summary>IS</summary>
			public static string CountryIcelandCode => "IS";

			/// <summary>IN</summary>
			public static string CountryIndiaCode => "IN";

			/// <summary>ID</summary>
			public static string CountryIndonesiaCode => "ID";

			/// <summary>IR</summary>
			public static string CountryIranIslamicRepublicOfCode => "IR";

			/// <summary>IQ</summary>
			public static string CountryIraqCode => "IQ";

			/// <summary>IE</summary>
			public static string CountryIrelandCode => "IE";

			/// <summary>IM</summary>
			public static string CountryIsleOfManCode => "IM";

			/// <summary>IL</summary>
			public static string CountryIsraelCode => "IL";

			/// <summary>IT</summary>
			public static string CountryItalyCode => "IT";

			/// <summary>JM</summary>
			public static string CountryJamaicaCode => "JM";

			/// <summary>JP</summary>
			public static string CountryJapanCode => "JP";

			/// <summary>JE</summary>
			public static string CountryJerseyCode => "JE";

			/// <summary>JO</summary>
			public static string CountryJordanCode => "JO";

			/// <summary>KZ</summary>
			public static string CountryKazakhstanCode => "KZ";

			/// <summary>KE</summary>
			public static string CountryKenyaCode => "KE";

			/// <summary>KI</summary>
			public static string CountryKiribatiCode => "KI";

			/// <summary>KP</summary>
			public static string CountryKoreaDemocraticPeopleRepublicOfCode => "KP";

			/// <summary>KR</summary>
			public static string CountryKoreaRepublicOfCode => "KR";

			/// <summary>KW</summary>
			public static string CountryKuwaitCode => "KW";

			/// <summary>KG</summary>
			public static string CountryKyrgyzstanCode => "KG";

			/// <summary>LA</summary>
			public static string CountryLaoPeopleDemocraticRepublicCode => "LA";

			/// <summary>LV</summary>
			public static string CountryLatviaCode => "LV";

			/// <summary>LB</summary>
			public static string CountryLebanonCode => "LB";

			/// <summary>LS</summary>
			public static string CountryLesothoCode => "LS";

			/// <summary>LR</summary>
			public static string CountryLiberiaCode => "LR";

			/// <summary>LY</summary>
			public static string CountryLibyanArabJamahiriyaCode => "LY";

			/// <summary>LI</summary>
			public static string CountryLiechtensteinCode => "LI";

			/// <summary>LT</summary>
			public static string CountryLithuaniaCode => "LT";

			/// <summary>LU</summary>
			public static string CountryLuxembourgCode => "LU";

			/// <summary>MO</summary>
			public static string CountryMacaoCode => "MO";

			/// <summary>MK</summary>
			public static string CountryMacedoniaTheFormerYugoslavRepublicOfCode => "MK";

			/// <summary>MG</summary>
			public static string CountryMadagascarCode => "MG";

			/// <summary>MW</summary>
			public static string CountryMalawiCode => "MW";

			/// <summary>MY</summary>
			public static string CountryMalaysiaCode => "MY";

			/// <summary>MV</summary>
			public static string CountryMaldivesCode => "MV";

			/// <summary>ML</summary>
			public static string CountryMaliCode => "ML";

			/// <summary>MT</summary>
			public static string CountryMaltaCode => "MT";

			/// <summary>MH</summary>
			public static string CountryMarshallIslandsCode => "MH";

			/// <summary>MQ</summary>
			public static string CountryMartiniqueCode => "MQ";

			/// <summary>MR</summary>
			public static string CountryMauritaniaCode => "MR";

			/// <summary>MU</summary>
			public static string CountryMauritiusCode => "MU";

			/// <summary>YT</summary>
			public static string CountryMayotteCode => "YT";

			/// <summary>MX</summary>
			public static string CountryMexicoCode => "MX";

			/// <summary>FM</summary>
			public static string CountryMicronesiaFederatedStatesOfCode => "FM";

			/// <summary>MD</summary>
			public static string CountryMoldovaCode => "MD";

			/// <summary>MC</summary>
			public static string CountryMonacoCode => "MC";

			/// <summary>MN</summary>
			public static string CountryMongoliaCode => "MN";

			/// <summary>ME</summary>
			public static string CountryMontenegroCode => "ME";

			/// <summary>MS</summary>
			public static string CountryMontserratCode => "MS";

			/// <summary>MA</summary>
			public static string CountryMoroccoCode => "MA";

			/// <summary>MZ</summary>
			public static string CountryMozambiqueCode => "MZ";

			/// <summary>MM</summary>
			public static string CountryMyanmarCode => "MM";

			/// <summary>NA</summary>
			public static string CountryNamibiaCode => "NA";

			/// <summary>NR</summary>
			public static string CountryNauruCode => "NR";

			/// <summary>NP</summary>
			public static string CountryNepalCode => "NP";

			/// <summary>AN</summary>
			public static string CountryNetherlandsAntillesCode => "AN";

			/// <summary>NC</summary>
			public static string CountryNewCaledoniaCode => "NC";

			/// <summary>NZ</summary>
			public static string CountryNewZealandCode => "NZ";

			/// <summary>NI</summary>
			public static string CountryNicaraguaCode => "NI";

			/// <summary>NE</summary>
			public static string CountryNigerCode => "NE";

			/// <summary>NG</summary>
			public static string CountryNigeriaCode => "NG";

			/// <summary>NU</summary>
			public static string CountryNiueCode => "NU";

			/// <summary>NF</summary>
			public static string CountryNorfolkIslandCode => "NF";

			/// <summary>MP</summary>
			public static string CountryNorthernMarianaIslandsCode => "MP";

			/// <summary>NO</summary>
			public static string CountryNorwayCode => "NO";

			/// <summary>OM</summary>
			public static string CountryOmanCode => "OM";

			/// <summary>PK</summary>
			public static string CountryPakistanCode => "PK";

			/// <summary>PW</summary>
			public static string CountryPalauCode => "PW";

			/// <summary>PS</summary>
			public static string CountryPalestinianTerritoryOccupiedCode => "PS";

			/// <summary>PA</summary>
			public static string CountryPanamaCode => "PA";

			/// <summary>PG</summary>
			public static string CountryPapuaNewGuineaCode => "PG";

			/// <summary>PY</summary>
			public static string CountryParaguayCode => "PY";

			/// <summary>PE</summary>
			public static string CountryPeruCode => "PE";

			/// <summary>PH</summary>
			public static string CountryPhilippinesCode => "PH";

			/// <summary>PN</summary>
			public static string CountryPitcairnCode => "PN";

			/// <summary>PL</summary>
			public static string CountryPolandCode => "PL";

			/// <summary>PT</summary>
			public static string CountryPortugalCode => "PT";

			/// <summary>PR</summary>
			public static string CountryPuertoRicoCode => "PR";

			/// <summary>QA</summary>
			public static string CountryQatarCode => "QA";

			/// <summary>RE</summary>
			public static string CountryReunionCode => "RE";

			/// <summary>RO</summary>
			public static string CountryRomaniaCode => "RO";

			/// <summary>RU</summary>
			public static string CountryRussiaCode => "RU";

			/// <summary>RW</summary>
			public static string CountryRwandaCode => "RW";

			/// <summary>BL</summary>
			public static string CountrySaintBarthelemyCode => "BL";

			/// <summary>SH</summary>
			public static string CountrySaintHelenaCode => "SH";

			/// <summary>KN</summary>
			public static string CountrySaintKittsAndNevisCode => "KN";

			/// <summary>LC</summary>
			public static string CountrySaintLuciaCode => "LC";

			/// <summary>MF</summary>
			public static string CountrySaintMartinCode => "MF";

			/// <summary>PM</summary>
			public static string CountrySaintPierreAndMiquelonCode => "PM";

			/// <summary>VC</summary>
			public static string CountrySaintVincentAndTheGrenadinesCode => "VC";

			/// <summary>WS</summary>
			public static string CountrySamoaCode => "WS";

			/// <summary>SM</summary>
			public static string CountrySanMarinoCode => "SM";

			/// <summary>ST</summary>
			public static string CountrySaoTomeAndPrincipeCode => "ST";

			/// <summary>SA</summary>
			public static string CountrySaudiArabiaCode => "SA";

			/// <summary>SN</summary>
			public static string CountrySenegalCode => "SN";

			/// <summary>RS</summary>
			public static string CountrySerbiaCode => "RS";

			/// <summary>SC</summary>
			public static string CountrySeychellesCode => "SC";

			/// <summary>SL</summary>
			public static string CountrySierraLeoneCode => "SL";

			/// <summary>SG</summary>
			public static string CountrySingaporeCode => "SG";

			/// <summary>SK</summary>
			public static string CountrySlovakiaCode => "SK";

			/// <summary>SI</summary>
			public static string CountrySloveniaCode => "SI";

			/// <summary>SB</summary>
			public static string CountrySolomonIslandsCode => "SB";

			/// <summary>SO</summary>
			public static string CountrySomaliaCode => "SO";

			/// <summary>ZA</summary>
			public static string CountrySouthAfricaCode => "ZA";

			/// <summary>GS</summary>
			public static string CountrySouthGeorgiaAndTheSouthSandwichIslandsCode => "GS";

			/// <summary>ES</summary>
			public static string CountrySpainCode => "ES";

			/// <summary>LK</summary>
			public static string CountrySriLankaCode => "LK";

			/// <summary>SD</summary>
			public static string CountrySudanCode => "SD";

			/// <summary>SR</summary>
			public static string CountrySurinameCode => "SR";

			/// <summary>SJ</summary>
			public static string CountrySvalbardAndJanMayenCode => "SJ";

			/// <summary>SZ</summary>
			public static string CountrySwazilandCode => "SZ";

			/// <summary>SE</summary>
			public static string CountrySwedenCode => "SE";

			/// <summary>CH</summary>
			public static string CountrySwitzerlandCode => "CH";

			/// <summary>SY</summary>
			public static string CountrySyrianArabRepublicCode => "SY";

			/// <summary>TW</summary>
			public static string CountryTaiwanCode => "TW";

			/// <summary>TJ</summary>
			public static string CountryTajikistanCode => "TJ";

			/// <summary>TZ</summary>
			public static string CountryTanzaniaUnitedRepublicOfCode => "TZ";

			/// <summary>TH</summary>
			public static string CountryThailandCode => "TH";

			/// <summary>TL</summary>
			public static string CountryTimorLesteCode => "TL";

			/// <summary>TG</summary>
			public static string CountryTogoCode => "TG";

			/// <summary>TK</summary>
			public static string CountryTokelauCode => "TK";

			/// <summary>TO</summary>
			public static string CountryTongaCode => "TO";

			/// <summary>TT</summary>
			public static string CountryTrinidadAndTobagoCode => "TT";

			/// <summary>TN</summary>
			public static string CountryTunisiaCode => "TN";

			/// <summary>TR</summary>
			public static string CountryTurkeyCode => "TR";

			/// <summary>TM</summary>
			public static string CountryTurkmenistanCode => "TM";

			/// <summary>TC</summary>
			public static string CountryTurksAndCaicosIslandsCode => "TC";

			/// <summary>TV</summary>
			public static string CountryTuvaluCode => "TV";

			/// <summary>UG</summary>
			public static string CountryUgandaCode => "UG";

			/// <summary>UA</summary>
			public static string CountryUkraineCode => "UA";

			/// <summary>AE</summary>
			public static string CountryUnitedArabEmiratesCode => "AE";

			/// <summary>UM</summary>
			public static string CountryUnitedStatesMinorOutlyingIslandsCode => "UM";

			/// <summary>UY</summary>
			public static string CountryUruguayCode => "UY";

			/// <summary>UZ</summary>
			public static string CountryUzbekistanCode => "UZ";

			/// <summary>VU</summary>
			public static string CountryVanuatuCode => "VU";

			/// <summary>VA</summary>
			public static string CountryVaticanCityStateCode => "VA";

			/// <summary>VE</summary>
			public static string CountryVenezuelaCode => "VE";

			/// <summary>VN</summary>
			public static string CountryVietNamCode => "VN";

			/// <summary>VG</summary>
			public static string CountryVirginIslandsBritishCode => "VG";

			/// <summary>VI</summary>
			public static string CountryVirginIslandsUsCode => "VI";

			/// <summary>WF</summary>
			public static string CountryWallisAndFutunaCode => "WF";

			/// <summary>EH</summary>
			public static string CountryWesternSaharaCode => "EH";

			/// <summary>YE</summary>
			public static string CountryYemenCode => "YE";

			/// <summary>ZM</summary>
			public static string CountryZambiaCode => "ZM";

			/// <summary>ZW</summary>
			public static string CountryZimbabweCode => "ZW";
		}
	}
}
