/*
 * Sets which play controller and rarity each toy type uses. MouseToy derives from CatToy and uses
 * MousePlayController. The shoes, stick and tennis ball derive from DogToy and use
 * FetchPlayController. Rarity comes from the Collectible interface each class implements.
 */
using UnityEngine;
using System;

public class MountainShoe : DogToy, CollectibleRare {
    public override Type GetControllerType() { return typeof(FetchPlayController); }
}

class MouseToy : CatToy, CollectibleCommon {
    public override Type GetControllerType() { return typeof(MousePlayController); }
}

public class RedShoe : DogToy, CollectibleCommon {
    public override Type GetControllerType() { return typeof(FetchPlayController); }
}

public class Slipper : DogToy, CollectibleCommon {
    public override Type GetControllerType() { return typeof(FetchPlayController); }
}

public class Stick : DogToy, CollectibleCommon {
    public override Type GetControllerType() { return typeof(FetchPlayController); }
}

public class StreetShoe : DogToy, CollectibleRare {
    public override Type GetControllerType() { return typeof(FetchPlayController); }
}

public class TennisBall : DogToy, CollectibleRare {
    public override Type GetControllerType() { return typeof(FetchPlayController); }
}

public class WinterShoe : DogToy, CollectibleCommon {
    public override Type GetControllerType() { return typeof(FetchPlayController); }
}
