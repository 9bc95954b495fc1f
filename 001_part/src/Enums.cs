// The game's enums. Most are stored by number in scenes and prefabs, so their numbers are part of
// the data: keep the values.

public enum CARS
{
	Fiat127 = 0,
	LANCIA_BETA_MONTECARLO = 1,
	Citroen2cv = 2,
	Renault4GTL = 3,
	VolkswagenTransporter = 4,
	InnocentiMini = 5,
	PiaggioApe = 6,
	LotusEsprit = 7,
	CitroenSM = 8,
	Roadster = 9,
	Limousine = 10,
	Taxi = 11,
	Police = 12
}

public enum CHALLENGES
{
	C0_Tutorial = 0,
	C1_Dialogue = 1,
	C2_AvoidAccidents = 2,
	C3_RaceDuel = 3,
	C4_TimeTrial = 4,
	C5_TailCar = 5,
	C6_RobberyStop = 6,
	C7_PoliceChase = 7,
	C8_BigRace = 8,
	C9_HospitalStop = 9
}

// The number indexes MissionManager.LOCATIONS_string, the backgrounds, seeds and colours; the
// three l0 names are one place.
public enum LOCATIONS
{
	Rome_l0 = 0,
	Lazio_l0 = 0,
	Circeo_l0 = 0,
	Civitavecchia_l1 = 1,
	Bracciano_l2 = 2,
	Piombino_l3 = 3,
	Siena_l4 = 4,
	Viareggio_l5 = 5
}

// Scene numbers; Default means no choice in the inspector.
public enum SCENES
{
	Default = 0,
	Olga1_s1 = 1
}

public enum LEVEL
{
	Tutorial = 0,
	One = 1,
	Two = 2,
	Three = 3
}

public enum StartFrom
{
	None = -1,
	Intro = 0,
	Roma = 1,
	Civitavecchia = 2,
	Bracciano = 3
}

public enum StartStatus
{
	disclaimer = 0,
	logo_santa,
	logo_lanlelia,
	logo_unity,
	loading,
	load_ok,
	load_error,
	load_stop
}

public enum MenuStatus
{
	mainmenu = 0,
	startgame,
	chooseCar,
	howtoplay,
	credits,
	options,
	extra,
	confirmerase,
	confirmexit,
	startXbox
}

public enum TestConsole
{
	Standalone = 0,
	PS4,
	WiiU,
	XboxOne,
	Vita
}

public enum GameMode
{
	normal = 0,
	night
}

public enum DECORATIONTYPES
{
	is3D = 0,
	is2D,
	isBillboard
}

public enum TERRAINTYPES
{
	isGround = 0,
	isWater
}

// In the order of the four-entry sound event arrays of car.
public enum CarSoundType
{
	Large = 0,
	Medium,
	Small,
	Sporty
}

public enum CHARACTERS
{
	Lella = 0,
	Olga,
	Angelo,
	Edoardo,
	Valerio,
	Jacky,
	Cecchini,
	Lenzi,
	Benny,
	Duccio,
	Loic,
	Lorenza,
	Giovanni,
	Hippie
}

public enum ChangeUserStatus
{
	pressA = 0,
	loading
}
