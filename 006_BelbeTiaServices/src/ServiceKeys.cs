namespace BelbeTia.Services
{
  using System;

  using BelbeTia.ServiceSystem;

  /// <summary>
  /// SerializableAttribute is not inherited, so each ServiceKey subclass must declare it itself.
  /// </summary>
  [Serializable]
  public class KnownService : BelbeTia.ServiceSystem.ServiceKey
  {
  }

  [Serializable]
  public class ServiceStatus : BelbeTia.ServiceSystem.ServiceKey
  {
  }
}
