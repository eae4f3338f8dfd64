// The kinds of service that FPLFactory makes; nothing calls a member on them.
public abstract class SystemServices
{
}

public class SimpleServices : SystemServices
{
}

public abstract class GamestateSerializer
{
}

public class JSONSerializer : GamestateSerializer
{
}
