namespace App
{
	/// <summary>
	/// Names of the countries, in English.
	/// </summary>
	public static partial class ApplicationLabels
	{
		/// <summary>
		/// United States
		/// </summary>
		public static string CountryUnitedStates => "United States";

		/// <summary>
		/// Germany
		/// </summary>
		public static string CountryGermany => "Germany";

		/// <summary>
		/// Netherlands
		/// </summary>
		public static string CountryNetherlands => "Netherlands";

		/// <summary>
		/// Canada
		/// </summary>
		public static string CountryCanada => "Canada";

		/// <summary>
		/// United Kingdom
		/// </summary>
		public static string CountryUnitedKingdom => "United Kingdom";

		/// <summary>
		/// Afghanistan
		/// </summary>
		public static string CountryAfghanistan => "Afghanistan";

		/// <summary>
		/// Åland Islands
		/// </summary>
		public static string CountryAlandIslands => "Åland Islands";

		/// <summary>
		/// Albania
		/// </summary>
		public static string CountryAlbania => "Albania";

		/// <summary>
		/// Algeria
		/// </summary>
		public static string CountryAlgeria => "Algeria";

		/// <summary>
		/// American Samoa
		/// </summary>
		public static string CountryAmericanSamoa => "American Samoa";

		/// <summary>
		/// Andorra
		/// </summary>
		public static string CountryAndorra => "Andorra";

		/// <summary>
		/// Angola
		/// </summary>
		public static string CountryAngola => "Angola";

		/// <summary>
		/// Anguilla
		/// </summary>
		public static string CountryAnguilla => "Anguilla";

		/// <summary>
		/// Antarctica
		/// </summary>
		public static string CountryAntarctica => "Antarctica";

		/// <summary>
		/// Antigua and Barbuda
		/// </summary>
		public static string CountryAntiguaAndBarbuda => "Antigua and Barbuda";

		/// <summary>
		/// Argentina
		/// </summary>
		public static string CountryArgentina => "Argentina";

		/// <summary>
		/// Armenia
		/// </summary>
		public static string CountryArmenia => "Armenia";

		/// <summary>
		/// Aruba
		/// </summary>
		public static string CountryAruba => "Aruba";

		/// <summary>
		/// Australia
		/// </summary>
		public static string CountryAustralia => "Australia";

		/// <summary>
		/// Austria
		/// </summary>
		public static string CountryAustria => "Austria";

		/// <summary>
		/// Azerbaijan
		/// </summary>
		public static string CountryAzerbaijan => "Azerbaijan";

		/// <summary>
		/// Bahamas
		/// </summary>
		public static string CountryBahamas => "Bahamas";

		/// <summary>
		/// Bahrain
		/// </summary>
		public static string CountryBahrain => "Bahrain";

		/// <summary>
		/// Bangladesh
		/// </summary>
		public static string CountryBangladesh => "Bangladesh";

		/// <summary>
		/// Barbados
		/// </summary>
		public static string CountryBarbados => "Barbados";

		/// <summary>
		/// Belarus
		/// </summary>
		public static string CountryBelarus => "Belarus";

		/// <summary>
		/// Belgium
		/// </summary>
		public static string CountryBelgium => "Belgium";

		/// <summary>
		/// Belize
		/// </summary>
		public static string CountryBelize => "Belize";

		/// <summary>
		/// Benin
		/// </summary>
		public static string CountryBenin => "Benin";

		/// <summary>
		/// Bermuda
		/// </summary>
		public static string CountryBermuda => "Bermuda";

		/// <summary>
		/// Bhutan
		/// </summary>
		public static string CountryBhutan => "Bhutan";

		/// <summary>
		/// Bolivia
		/// </summary>
		public static string CountryBolivia => "Bolivia";

		/// <summary>
		/// Bosnia and Herzegovina
		/// </summary>
		public static string CountryBosniaAndHerzegovina => "Bosnia and Herzegovina";

		/// <summary>
		/// Botswana
		/// </summary>
		public static string CountryBotswana => "Botswana";

		/// <summary>
		/// Bouvet Island
		/// </summary>
		public static string CountryBouvetIsland => "Bouvet Island";

		/// <summary>
		/// Brazil
		/// </summary>
		public static string CountryBrazil => "Brazil";

		/// <summary>
		/// British Indian Ocean Territory
		/// </summary>
		public static string CountryBritishIndianOceanTerritory => "British Indian Ocean Territory";

		/// <summary>
		/// Brunei Darussalam
		/// </summary>
		public static string CountryBruneiDarussalam => "Brunei Darussalam";

		/// <summary>
		/// Bulgaria
		/// </summary>
		public static string CountryBulgaria => "Bulgaria";

		/// <summary>
		/// Burkina Faso
		/// </summary>
		public static string CountryBurkinaFaso => "Burkina Faso";

		/// <summary>
		/// Burundi
		/// </summary>
		public static string CountryBurundi => "Burundi";

		/// <summary>
		/// Cambodia
		/// </summary>
		public static string CountryCambodia => "Cambodia";

		/// <summary>
		/// Cameroon
		/// </summary>
		public static string CountryCameroon => "Cameroon";

		/// <summary>
		/// Cape Verde
		/// </summary>
		public static string CountryCapeVerde => "Cape Verde";

		/// <summary>
		/// Cayman Islands
		/// </summary>
		public static string CountryCaymanIslands => "Cayman Islands";

		/// <summary>
		/// Central African Republic
		/// </summary>
		public static string CountryCentralAfricanRepublic => "Central African Republic";

		/// <summary>
		/// Chad
		/// </summary>
		public static string CountryChad => "Chad";

		/// <summary>
		/// Chile
		/// </summary>
		public static string CountryChile => "Chile";

		/// <summary>
		/// China
		/// </summary>
		public static string CountryChina => "China";

		/// <summary>
		/// Christmas Island
		/// </summary>
		public static string CountryChristmasIsland => "Christmas Island";

		/// <summary>
		/// Cocos (Keeling) Islands
		/// </summary>
		public static string CountryCocoskeelingIslands => "Cocos (Keeling) Islands";

		/// <summary>
		/// Colombia
		/// </summary>
		public static string CountryColombia => "Colombia";

		/// <summary>
		/// Comoros
		/// </summary>
		public static string CountryComoros => "Comoros";

		/// <summary>
		/// Congo
		/// </summary>
		public static string CountryCongo => "Congo";

		/// <summary>
		/// Congo, the Democratic Republic of the
		/// </summary>
		public static string CountryCongoRepublic => "Congo, the Democratic Republic of the";

		/// <summary>
		/// Cook Islands
		/// </summary>
		public static string CountryCookIslands => "Cook Islands";

		/// <summary>
		/// Costa Rica
		/// </summary>
		public static string CountryCosta_Rica => "Costa Rica";

		/// <summary>
		/// Côte d'Ivoire
		/// </summary>
		public static string CountryCoteIvoire => "Côte d'Ivoire";

		/// <summary>
		/// Croatia
		/// </summary>
		public static string CountryCroatia => "Croatia";

		/// <summary>
		/// Cuba
		/// </summary>
		public static string CountryCuba => "Cuba";

		/// <summary>
		/// Cyprus
		/// </summary>
		public static string CountryCyprus => "Cyprus";

		/// <summary>
		/// Czech Republic
		/// </summary>
		public static string CountryCzechRepublic => "Czech Republic";

		/// <summary>
		/// Denmark
		/// </summary>
		public static string CountryDenmark => "Denmark";

		/// <summary>
		/// Djibouti
		/// </summary>
		public static string CountryDjibouti => "Djibouti";

		/// <summary>
		/// Dominica
		/// </summary>
		public static string CountryDominica => "Dominica";

		/// <summary>
		/// Dominican Republic
		/// </summary>
		public static string CountryDominicanRepublic => "Dominican Republic";

		/// <summary>
		/// Ecuador
		/// </summary>
		public static string CountryEcuador => "Ecuador";

		/// <summary>
		/// Egypt
		/// </summary>
		public static string CountryEgypt => "Egypt";

		/// <summary>
		/// El Salvador
		/// </summary>
		public static string CountryElSalvador => "El Salvador";

		/// <summary>
		/// Equatorial Guinea
		/// </summary>
		public static string CountryEquatorialGuinea => "Equatorial Guinea";

		/// <summary>
		/// Eritrea
		/// </summary>
		public static string CountryEritrea => "Eritrea";

		/// <summary>
		/// Estonia
		/// </summary>
		public static string CountryEstonia => "Estonia";

		/// <summary>
		/// Ethiopia
		/// </summary>
		public static string CountryEthiopia => "Ethiopia";

		/// <summary>
		/// Falkland Islands (Malvinas)
		/// </summary>
		public static string CountryFalklandIslandsMalvinas => "Falkland Islands (Malvinas)";

		/// <summary>
		/// Faroe Islands
		/// </summary>
		public static string CountryFaroeIslands => "Faroe Islands";

		/// <summary>
		/// Fiji
		/// </summary>
		public static string CountryFiji => "Fiji";

		/// <summary>
		/// Finland
		/// </summary>
		public static string CountryFinland => "Finland";

		/// <summary>
		/// France
		/// </summary>
		public static string CountryFrance => "France";

		/// <summary>
		/// French Guiana
		/// </summary>
		public static string CountryFrenchGuiana => "French Guiana";

		/// <summary>
		/// French Polynesia
		/// </summary>
		public static string CountryFrenchPolynesia => "French Polynesia";

		/// <summary>
		/// French Southern Territories
		/// </summary>
		public static string CountryFrenchSouthernTerritories => "French Southern Territories";

		/// <summary>
		/// Gabon
		/// </summary>
		public static string CountryGabon => "Gabon";

		/// <summary>
		/// Gambia
		/// </summary>
		public static string CountryGambia => "Gambia";

		/// <summary>
		/// Georgia
		/// </summary>
		public static string CountryGeorgia => "Georgia";

		/// <summary>
		/// Ghana
		/// </summary>
		public static string CountryGhana => "Ghana";

		/// <summary>
		/// Gibraltar
		/// </summary>
		public static string CountryGibraltar => "Gibraltar";

		/// <summary>
		/// Greece
		/// </summary>
		public static string CountryGreece => "Greece";

		/// <summary>
		/// Greenland
		/// </summary>
		public static string CountryGreenland => "Greenland";

		/// <summary>
		/// Grenada
		/// </summary>
		public static string CountryGrenada => "Grenada";

		/// <summary>
		/// Guadeloupe
		/// </summary>
		public static string CountryGuadeloupe => "Guadeloupe";

		/// <summary>
		/// Guam
		/// </summary>
		public static string CountryGuam => "Guam";

		/// <summary>
		/// Guatemala
		/// </summary>
		public static string CountryGuatemala => "Guatemala";

		/// <summary>
		/// Guernsey
		/// </summary>
		public static string CountryGuernsey => "Guernsey";

		/// <summary>
		/// Guinea
		/// </summary>
		public static string CountryGuinea => "Guinea";

		/// <summary>
		/// Guinea-Bissau
		/// </summary>
		public static string CountryGuineaBissau => "Guinea-Bissau";

		/// <summary>
		/// Guyana
		/// </summary>
		public static string CountryGuyana => "Guyana";

		/// <summary>
		/// Haiti
		/// </summary>
		public static string CountryHaiti => "Haiti";

		/// <summary>
		/// Heard Island and McDonald Islands
		/// </summary>
		public static string CountryHeardIslandAndMcdonaldIslands => "Heard Island and McDonald Islands";

		/// <summary>
		/// Honduras
		/// </summary>
		public static string CountryHonduras => "Honduras";

		/// <summary>
		/// Hong Kong
		/// </summary>
		public static string CountryHongKong => "Hong Kong";

		/// <summary>
		/// Hungary
		/// </summary>
		public static string CountryHungary => "Hungary";

		/// <summary>
		/// Iceland
		/// </summary>
		public static string CountryIceland => "Iceland";

		/// <summary>
		/// India
		/// </summary>
		public static string CountryIndia => "India";

		/// <summary>
		/// Indonesia
		/// </summary>
		public static string CountryIndonesia => "Indonesia";

		/// <summary>
		/// Iran, Islamic Republic of
		/// </summary>
		public static string CountryIranIslamicRepublicOf => "Iran, Islamic Republic of";

		/// <summary>
		/// Iraq
		/// </summary>
		public static string CountryIraq => "Iraq";

		/// <summary>
		/// Ireland
		/// </summary>
		public static string CountryIreland => "Ireland";

		/// <summary>
		/// Isle of Man
		/// </summary>
		public static string CountryIsleOfMan => "Isle of Man";

		/// <summary>
		/// Israel
		/// </summary>
		public static string CountryIsrael => "Israel";

		/// <summary>
		/// Italy
		/// </summary>
		public static string CountryItaly => "Italy";

		/// <summary>
		/// Jamaica
		/// </summary>
		public static string CountryJamaica => "Jamaica";

		/// <summary>
		/// Japan
		/// </summary>
		public static string CountryJapan => "Japan";

		/// <summary>
		/// Jersey
		/// </summary>
		public static string CountryJersey => "Jersey";

		/// <summary>
		/// Jordan
		/// </summary>
		public static string CountryJordan => "Jordan";

		/// <summary>
		/// Kazakhstan
		/// </summary>
		public static string CountryKazakhstan => "Kazakhstan";

		/// <summary>
		/// Kenya
		/// </summary>
		public static string CountryKenya => "Kenya";

		/// <summary>
		/// Kiribati
		/// </summary>
		public static string CountryKiribati => "Kiribati";

		/// <summary>
		/// Korea, Democratic People's Republic of
		/// </summary>
		public static string CountryKoreaDemocraticPeopleRepublicOf => "Korea, Democratic People's Republic of";

		/// <summary>
		/// Korea, Republic of
		/// </summary>
		public static string CountryKoreaRepublicOf => "Korea, Republic of";

		/// <summary>
		/// Kuwait
		/// </summary>
		public static string CountryKuwait => "Kuwait";

		/// <summary>
		/// Kyrgyzstan
		/// </summary>
		public static string CountryKyrgyzstan => "Kyrgyzstan";

		/// <summary>
		/// Lao People's Democratic Republic
		/// </summary>
		public static string CountryLaoPeopleDemocraticRepublic => "Lao People's Democratic Republic";

		/// <summary>
		/// Latvia
		/// </summary>
		public static string CountryLatvia => "Latvia";

		/// <summary>
		/// Lebanon
		/// </summary>
		public static string CountryLebanon => "Lebanon";

		/// <summary>
		/// Lesotho
		/// </summary>
		public static string CountryLesotho => "Lesotho";

		/// <summary>
		/// Liberia
		/// </summary>
		public static string CountryLiberia => "Liberia";

		/// <summary>
		/// Libyan Arab Jamahiriya
		/// </summary>
		public static string CountryLibyanArabJamahiriya => "Libyan Arab Jamahiriya";

		/// <summary>
		/// Liechtenstein
		/// </summary>
		public static string CountryLiechtenstein => "Liechtenstein";

		/// <summary>
		/// Lithuania
		/// </summary>
		public static string CountryLithuania => "Lithuania";

		/// <summary>
		/// Luxembourg
		/// </summary>
		public static string CountryLuxembourg => "Luxembourg";

		/// <summary>
		/// Macao
		/// </summary>
		public static string CountryMacao => "Macao";

		/// <summary>
		/// Macedonia, the Former Yugoslav Republic of
		/// </summary>
		public static string CountryMacedoniaTheFormerYugoslavRepublicOf => "Macedonia, the Former Yugoslav Republic of";

		/// <summary>
		/// Madagascar
		/// </summary>
		public static string CountryMadagascar => "Madagascar";

		/// <summary>
		/// Malawi
		/// </summary>
		public static string CountryMalawi => "Malawi";

		/// <summary>
		/// Malaysia
		/// </summary>
		public static string CountryMalaysia => "Malaysia";

		/// <summary>
		/// Maldives
		/// </summary>
		public static string CountryMaldives => "Maldives";

		/// <summary>
		/// Mali
		/// </summary>
		public static string CountryMali => "Mali";

		/// <summary>
		/// Malta
		/// </summary>
		public static string CountryMalta => "Malta";

		/// <summary>
		/// Marshall Islands
		/// </summary>
		public static string CountryMarshallIslands => "Marshall Islands";

		/// <summary>
		/// Martinique
		/// </summary>
		public static string CountryMartinique => "Martinique";

		/// <summary>
		/// Mauritania
		/// </summary>
		public static string CountryMauritania => "Mauritania";

		/// <summary>
		/// Mauritius
		/// </summary>
		public static string CountryMauritius => "Mauritius";

		/// <summary>
		/// Mayotte
		/// </summary>
		public static string CountryMayotte => "Mayotte";

		/// <summary>
		/// Mexico
		/// </summary>
		public static string CountryMexico => "Mexico";

		/// <summary>
		/// Micronesia, Federated States of
		/// </summary>
		public static string CountryMicronesiaFederatedStatesOf => "Micronesia, Federated States of";

		/// <summary>
		/// Moldova
		/// </summary>
		public static string CountryMoldova => "Moldova";

		/// <summary>
		/// Monaco
		/// </summary>
		public static string CountryMonaco => "Monaco";

		/// <summary>
		/// Mongolia
		/// </summary>
		public static string CountryMongolia => "Mongolia";

		/// <summary>
		/// Montenegro
		/// </summary>
		public static string CountryMontenegro => "Montenegro";

		/// <summary>
		/// Montserrat
		/// </summary>
		public static string CountryMontserrat => "Montserrat";

		/// <summary>
		/// Morocco
		/// </summary>
		public static string CountryMorocco => "Morocco";

		/// <summary>
		/// Mozambique
		/// </summary>
		public static string CountryMozambique => "Mozambique";

		/// <summary>
		/// Myanmar
		/// </summary>
		public static string CountryMyanmar => "Myanmar";

		/// <summary>
		/// Namibia
		/// </summary>
		public static string CountryNamibia => "Namibia";

		/// <summary>
		/// Nauru
		/// </summary>
		public static string CountryNauru => "Nauru";

		/// <summary>
		/// Nepal
		/// </summary>
		public static string CountryNepal => "Nepal";

		/// <summary>
		/// Netherlands Antilles
		/// </summary>
		public static string CountryNetherlandsAntilles => "Netherlands Antilles";

		/// <summary>
		/// New Caledonia
		/// </summary>
		public static string CountryNewCaledonia => "New Caledonia";

		/// <summary>
		/// New Zealand
		/// </summary>
		public static string CountryNewZealand => "New Zealand";

		/// <summary>
		/// Nicaragua
		/// </summary>
		public static string CountryNicaragua => "Nicaragua";

		/// <summary>
		/// Niger
		/// </summary>
		public static string CountryNiger => "Niger";

		/// <summary>
		/// Nigeria
		/// </summary>
		public static string CountryNigeria => "Nigeria";

		/// <summary>
		/// Niue
		/// </summary>
		public static string CountryNiue => "Niue";

		/// <summary>
		/// Norfolk Island
		/// </summary>
		public static string CountryNorfolkIsland => "Norfolk Island";

		/// <summary>
		/// Northern Mariana Islands
		/// </summary>
		public static string CountryNorthernMarianaIslands => "Northern Mariana Islands";

		/// <summary>
		/// Norway
		/// </summary>
		public static string CountryNorway => "Norway";

		/// <summary>
		/// Oman
		/// </summary>
		public static string CountryOman => "Oman";

		/// <summary>
		/// Pakistan
		/// </summary>
		public static string CountryPakistan => "Pakistan";

		/// <summary>
		/// Palau
		/// </summary>
		public static string CountryPalau => "Palau";

		/// <summary>
		/// Palestinian Territory, Occupied
		/// </summary>
		public static string CountryPalestinianTerritoryOccupied => "Palestinian Territory, Occupied";

		/// <summary>
		/// Panama
		/// </summary>
		public static string CountryPanama => "Panama";

		/// <summary>
		/// Papua New Guinea
		/// </summary>
		public static string CountryPapuaNewGuinea => "Papua New Guinea";

		/// <summary>
		/// Paraguay
		/// </summary>
		public static string CountryParaguay => "Paraguay";

		/// <summary>
		/// Peru
		/// </summary>
		public static string CountryPeru => "Peru";

		/// <summary>
		/// Philippines
		/// </summary>
		public static string CountryPhilippines => "Philippines";

		/// <summary>
		/// Pitcairn
		/// </summary>
		public static string CountryPitcairn => "Pitcairn";

		/// <summary>
		/// Poland
		/// </summary>
		public static string CountryPoland => "Poland";

		/// <summary>
		/// Portugal
		/// </summary>
		public static string CountryPortugal => "Portugal";

		/// <summary>
		/// Puerto Rico
		/// </summary>
		public static string CountryPuertoRico => "Puerto Rico";

		/// <summary>
		/// Qatar
		/// </summary>
		public static string CountryQatar => "Qatar";

		/// <summary>
		/// Réunion
		/// </summary>
		public static string CountryReunion => "Réunion";

		/// <summary>
		/// Romania
		/// </summary>
		public static string CountryRomania => "Romania";

		/// <summary>
		/// Russia
		/// </summary>
		public static string CountryRussia => "Russia";

		/// <summary>
		/// Rwanda
		/// </summary>
		public static string CountryRwanda => "Rwanda";

		/// <summary>
		/// Saint Barthélemy
		/// </summary>
		public static string CountrySaintBarthelemy => "Saint Barthélemy";

		/// <summary>
		/// Saint Helena
		/// </summary>
		public static string CountrySaintHelena => "Saint Helena";

		/// <summary>
		/// Saint Kitts and Nevis
		/// </summary>
		public static string CountrySaintKittsAndNevis => "Saint Kitts and Nevis";

		/// <summary>
		/// Saint Lucia
		/// </summary>
		public static string CountrySaintLucia => "Saint Lucia";

		/// <summary>
		/// Saint Martin
		/// </summary>
		public static string CountrySaintMartin => "Saint Martin";

		/// <summary>
		/// Saint Pierre and Miquelon
		/// </summary>
		public static string CountrySaintPierreAndMiquelon => "Saint Pierre and Miquelon";

		/// <summary>
		/// Saint Vincent and the Grenadines
		/// </summary>
		public static string CountrySaintVincentAndTheGrenadines => "Saint Vincent and the Grenadines";

		/// <summary>
		/// Samoa
		/// </summary>
		public static string CountrySamoa => "Samoa";

		/// <summary>
		/// San Marino
		/// </summary>
		public static string CountrySanMarino => "San Marino";

		/// <summary>
		/// Sao Tome and Principe
		/// </summary>
		public static string CountrySaoTomeAndPrincipe => "Sao Tome and Principe";

		/// <summary>
		/// Saudi Arabia
		/// </summary>
		public static string CountrySaudiArabia => "Saudi Arabia";

		/// <summary>
		/// Senegal
		/// </summary>
		public static string CountrySenegal => "Senegal";

		/// <summary>
		/// Serbia
		/// </summary>
		public static string CountrySerbia => "Serbia";

		/// <summary>
		/// Seychelles
		/// </summary>
		public static string CountrySeychelles => "Seychelles";

		/// <summary>
		/// Sierra Leone
		/// </summary>
		public static string CountrySierraLeone => "Sierra Leone";

		/// <summary>
		/// Singapore
		/// </summary>
		public static string CountrySingapore => "Singapore";

		/// <summary>
		/// Slovakia
		/// </summary>
		public static string CountrySlovakia => "Slovakia";

		/// <summary>
		/// Slovenia
		/// </summary>
		public static string CountrySlovenia => "Slovenia";

		/// <summary>
		/// Solomon Islands
		/// </summary>
		public static string CountrySolomonIslands => "Solomon Islands";

		/// <summary>
		/// Somalia
		/// </summary>
		public static string CountrySomalia => "Somalia";

		/// <summary>
		/// South Africa
		/// </summary>
		public static string CountrySouthAfrica => "South Africa";

		/// <summary>
		/// South Georgia and the South Sandwich Islands
		/// </summary>
		public static string CountrySouthGeorgiaAndTheSouthSandwichIslands => "South Georgia and the South Sandwich Islands";

		/// <summary>
		/// Spain
		/// </summary>
		public static string CountrySpain => "Spain";

		/// <summary>
		/// Sri Lanka
		/// </summary>
		public static string CountrySriLanka => "Sri Lanka";

		/// <summary>
		/// Sudan
		/// </summary>
		public static string CountrySudan => "Sudan";

		/// <summary>
		/// Suriname
		/// </summary>
		public static string CountrySuriname => "Suriname";

		/// <summary>
		/// Svalbard and Jan Mayen
		/// </summary>
		public static string CountrySvalbardAndJanMayen => "Svalbard and Jan Mayen";

		/// <summary>
		/// Swaziland
		/// </summary>
		public static string CountrySwaziland => "Swaziland";

		/// <summary>
		/// Sweden
		/// </summary>
		public static string CountrySweden => "Sweden";

		/// <summary>
		/// Switzerland
		/// </summary>
		public static string CountrySwitzerland => "Switzerland";

		/// <summary>
		/// Syrian Arab Republic
		/// </summary>
		public static string CountrySyrianArabRepublic => "Syrian Arab Republic";

		/// <summary>
		/// Taiwan
		/// </summary>
		public static string CountryTaiwan => "Taiwan";

		/// <summary>
		/// Tajikistan
		/// </summary>
		public static string CountryTajikistan => "Tajikistan";

		/// <summary>
		/// Tanzania, United Republic of
		/// </summary>
		public static string CountryTanzaniaUnitedRepublicOf => "Tanzania, United Republic of";

		/// <summary>
		/// Thailand
		/// </summary>
		public static string CountryThailand => "Thailand";

		/// <summary>
		/// Timor-Leste
		/// </summary>
		public static string CountryTimorLeste => "Timor-Leste";

		/// <summary>
		/// Togo
		/// </summary>
		public static string CountryTogo => "Togo";

		/// <summary>
		/// Tokelau
		/// </summary>
		public static string CountryTokelau => "Tokelau";

		/// <summary>
		/// Tonga
		/// </summary>
		public static string CountryTonga => "Tonga";

		/// <summary>
		/// Trinidad and Tobago
		/// </summary>
		public static string CountryTrinidadAndTobago => "Trinidad and Tobago";

		/// <summary>
		/// Tunisia
		/// </summary>
		public static string CountryTunisia => "Tunisia";

		/// <summary>
		/// Turkey
		/// </summary>
		public static string CountryTurkey => "Turkey";

		/// <summary>
		/// Turkmenistan
		/// </summary>
		public static string CountryTurkmenistan => "Turkmenistan";

		/// <summary>
		/// Turks and Caicos Islands
		/// </summary>
		public static string CountryTurksAndCaicosIslands => "Turks and Caicos Islands";

		/// <summary>
		/// Tuvalu
		/// </summary>
		public static string CountryTuvalu => "Tuvalu";

		/// <summary>
		/// Uganda
		/// </summary>
		public static string CountryUganda => "Uganda";

		/// <summary>
		/// Ukraine
		/// </summary>
		public static string CountryUkraine => "Ukraine";

		/// <summary>
		/// United Arab Emirates
		/// </summary>
		public static string CountryUnitedArabEmirates => "United Arab Emirates";

		/// <summary>
		/// United States Minor Outlying Islands
		/// </summary>
		public static string CountryUnitedStatesMinorOutlyingIslands => "United States Minor Outlying Islands";

		/// <summary>
		/// Uruguay
		/// </summary>
		public static string CountryUruguay => "Uruguay";

		/// <summary>
		/// Uzbekistan
		/// </summary>
		public static string CountryUzbekistan => "Uzbekistan";

		/// <summary>
		/// Vanuatu
		/// </summary>
		public static string CountryVanuatu => "Vanuatu";

		/// <summary>
		/// Holy See (Vatican City State)
		/// </summary>
		public static string CountryVaticanCityState => "Holy See (Vatican City State)";

		/// <summary>
		/// Venezuela
		/// </summary>
		public static string CountryVenezuela => "Venezuela";

		/// <summary>
		/// Viet Nam
		/// </summary>
		public static string CountryVietNam => "Viet Nam";

		/// <summary>
		/// Virgin Islands, British
		/// </summary>
		public static string CountryVirginIslandsBritish => "Virgin Islands, British";

		/// <summary>
		/// Virgin Islands, U.S.
		/// </summary>
		public static string CountryVirginIslandsUs => "Virgin Islands, U.S.";

		/// <summary>
		/// Wallis and Futuna
		/// </summary>
		public static string CountryWallisAndFutuna => "Wallis and Futuna";

		/// <summary>
		/// Western Sahara
		/// </summary>
		public static string CountryWesternSahara => "Western Sahara";

		/// <summary>
		/// Yemen
		/// </summary>
		public static string CountryYemen => "Yemen";

		/// <summary>
		/// Zambia
		/// </summary>
		public static string CountryZambia => "Zambia";

		/// <summary>
		/// Zimbabwe
		/// </summary>
		public static string CountryZimbabwe => "Zimbabwe";
	}
}
