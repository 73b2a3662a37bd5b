/// <summary>
/// Concrete fish species with no members of their own. Each inherits everything from Fish, so its
/// stats are read from parameters under its own class name. Paired marker interfaces sort them into
/// three tiers, five common, five rare and six unique, and each tier is marked for both fishing and
/// collectibles.
/// </summary>
public class Bleak : Fish, FishCommon, CollectibleCommon, CollectibleItem
{
}

public class Bream : Fish, FishCommon, CollectibleCommon, CollectibleItem
{
}

public class Carp : Fish, FishCommon, CollectibleCommon, CollectibleItem
{
}

public class Catfish : Fish, FishRare, CollectibleRare, CollectibleItem
{
}

public class Clam : Fish, FishUnique, CollectibleUnique, CollectibleItem
{
}

public class Crab : Fish, FishRare, CollectibleRare, CollectibleItem
{
}

public class Eel : Fish, FishRare, CollectibleRare, CollectibleItem
{
}

public class GoldFish : Fish, FishUnique, CollectibleUnique, CollectibleItem
{
}

public class Octopus : Fish, FishUnique, CollectibleUnique, CollectibleItem
{
}

public class Perch : Fish, FishCommon, CollectibleCommon, CollectibleItem
{
}

public class Pike : Fish, FishRare, CollectibleRare, CollectibleItem
{
}

public class Roach : Fish, FishCommon, CollectibleCommon, CollectibleItem
{
}

public class Salmon : Fish, FishRare, CollectibleRare, CollectibleItem
{
}

public class Seahorse : Fish, FishUnique, CollectibleUnique, CollectibleItem
{
}

public class Starfish : Fish, FishUnique, CollectibleUnique, CollectibleItem
{
}

public class Turtle : Fish, FishUnique, CollectibleUnique, CollectibleItem
{
}
