// Nation ids as in NationDefinition.id.
public enum Nation
{
	GE = 0,
	US = 1
}
