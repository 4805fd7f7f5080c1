/// <summary>
/// Two uint masks covering the low and the high 16 bits.
/// </summary>
public enum PlayerAttributes : uint {
	Predator = 0x0000FFFF,
	Alien = 0xFFFF0000
}
