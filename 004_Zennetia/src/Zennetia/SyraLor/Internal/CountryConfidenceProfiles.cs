namespace Zennetia.SyraLor.Internal
{
    // The countries with a profile of their own. Their own weights are not in the code, so each
    // scores with the default table until its weights are known.
    public class UkConfidenceProfile : DefaultConfidenceProfile { }
    public class ItalyConfidenceProfile : DefaultConfidenceProfile { }
    public class FranceConfidenceProfile : DefaultConfidenceProfile { }
    public class UsaConfidenceProfile : DefaultConfidenceProfile { }
    public class BrazilConfidenceProfile : DefaultConfidenceProfile { }
}
