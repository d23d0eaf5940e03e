public enum ThemeTypes {
	PLAIN,
	ARCH
}
