using System.Runtime.InteropServices;
using Wrap.Devices.PayZenvafen.Properties;
using static Wrap.Devices.PayZenvafen.Properties.PayZenvafenResources;

namespace Wrap.Devices.PayZenvafen;

/// <summary>
/// The test or production environment
/// </summary>
[ComVisible(false)]
public enum EnvironmentType
{
    /// <summary>
    ///  Testing environment.
    /// </summary>
    [LocalizedDescription(nameof(PayQREnvironmentDeveloper), typeof(PayZenvafenResources))]
    Developer,
	
    /// <summary>
    ///  Production environment.
    /// </summary>
    [LocalizedDescription(nameof(PayQREnvironmentProduction), typeof(PayZenvafenResources))]
    Production
}
