/**
 * The text keys of the language files. KeyParser.GetKey turns a member into "Localization.<member>".
 * Menu labels become a member by removing their white space, e.g. "Unlock Full\nGame" is UnlockFullGame.
 */
public enum Key {
	none,
	DoNotTranslate,

	// main menu
	Play,
	Music,
	MusicOn,
	MusicSFX,
	MusicOff,
	Language,
	Credits,
	Achievements,
	Leaderboards,
	Controls,

	// achievements menu
	Achievement,
	AchCompleted,
	AchLocked,
	AchProgress,

	// pause and completed menus
	Next,
	Restart,
	Levels,
	UnlockFullGame
}
