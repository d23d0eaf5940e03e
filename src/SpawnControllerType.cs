public enum SpawnControllerType {
	LEVEL_THRESHOLD,
	SURVIVAL,
	TIME_CHALLENGE,
	BRICK_PICK
}
