/*
 * Holds one communication link and the analyzer service built on it, and rebuilds both when a
 * different layer is requested. AnalyzerServiceFactory first stops and disposes the current pair,
 * then builds a new link and picks a service type by layer. AnalyzerServiceStop stops the service,
 * can wait, and can dispose. DisposeDelegate releases the service before the link and can also
 * clear the pairing. Exceptions are logged and not rethrown.
 */
using System;
using System.Threading.Tasks;
using EllaLio.Core.Data.Analyzer;
using AASW15.Functions;
using AASW15.Interfaces;
using Microsoft.Maui.Controls;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;

namespace AASW15.Services
{
  public class VComService : IVComService
  {
    private IVCom _VCom;
    private AnalyzerService _AnalyzerService;

    private IPrefService _Prefs => DependencyService.Get<IPrefService>();

    public IVCom VCom => _VCom;

    public AnalyzerService AnalyzerService => _AnalyzerService;

    public void DisposeDelegate(bool unpair = false)
    {
      try
      {
        // Unpairing blanks the stored paired scan name and re-saves the last dealer under the
        // current family, or under the enum's default value when no service exists.
        if (unpair)
        {
          _Prefs.Set<Functions.Prefs.PAIRED_DEVICE_SCAN_NAME>("");
          PrefProvider.Instance.DealerLastSet(_AnalyzerService?.Family ?? default(e_AnalyzerType), PrefProvider.Instance.DealerLast);
        }
        AnalyzerService analyzerService = _AnalyzerService;
        if (analyzerService != null)
        {
          // The service is disposed before the link it was built on, and each field is nulled only
          // after its own disposal succeeds.
          analyzerService.Dispose();
          _AnalyzerService = null;
        }
        IVCom vcom = _VCom;
        if (vcom != null)
        {
          vcom.DisposeDelegate();
          _VCom = null;
        }
      }
      catch (Exception ex)
      {
        Logger.E("VCOMS | analyzer service dispose failed",  ex);
      }
    }

    public async Task<int> AnalyzerServiceFactory(
      MITEVEX.VCom.e_VComLayer layer,
      IVComFactory vcomFactory,
      SessionService sessionService)
    {
      try
      {
        // A missing link or service, or a changed layer, forces a rebuild; otherwise the existing
        // pair is kept and 0 is returned.
        if (_VCom == null || _AnalyzerService == null || _VCom.Layer != layer)
        {
          Logger.I($"VCOMS | layering '{_VCom?.Layer}' to {layer}");
          // Stops the old service, waits 500 ms and disposes both objects, so the old link is
          // released before the new one is built.
          await AnalyzerServiceStop(500, true);
          _VCom = vcomFactory.BuildVCom(layer);
          if (_VCom == null)
            throw new Exception("vcom is null for layer " + layer.ToString());
          // Bluetooth and IP share one service type; BLE has its own; any other layer goes to the
          // program's factory, and fails with 1 when it has none.
          switch (layer)
          {
            case MITEVEX.VCom.e_VComLayer.ANALYZERSW_K_BT:
            case MITEVEX.VCom.e_VComLayer.ANALYZERSW_K_IP:
            // BleSPP also gets the K service, unlike the J BLE layer.
            case MITEVEX.VCom.e_VComLayer.BleSPP:
              _AnalyzerService = new KAnalyzerService(sessionService, _VCom);
              break;
            case MITEVEX.VCom.e_VComLayer.ANALYZERSW_J_BLE:
              _AnalyzerService = new JBleAnalyzerService(sessionService, _VCom);
              break;
            default:
              // A link the library can't serve by itself (the J1 over gRPC) gets the program's own service.
              _AnalyzerService = vcomFactory.BuildAnalyzerService(sessionService, _VCom) ?? throw new Exception(layer.ToString() + " not valid");
              break;
          }
        }
        return 0;
      }
      catch (Exception ex)
      {
        Logger.E("VCOMS | analyzer service factory error", ex);
        // If building fails, the service field is null, so the next call retries the whole
        // rebuild.
        return 1;
      }
    }

    public async Task AnalyzerServiceStop(
      int awaitAfterStopTimeMs = 0,
      bool dispose = false,
      bool unpair = false)
    {
      try
      {
        if (_AnalyzerService != null)
        {
          _AnalyzerService.Stop("VComService");
          // The delay runs only when a service existed and the wait is positive.
          if (awaitAfterStopTimeMs > 0)
            await Task.Delay(awaitAfterStopTimeMs);
        }
        // Without dispose, the stopped pair stays in place for reuse by the factory.
        if (!dispose)
          return;
        DisposeDelegate(unpair);
      }
      catch (Exception ex)
      {
        Logger.E("VCOMS | analyzer service stop error",  ex);
      }
    }

    // The J1 over gRPC is reached through the program's factory (none: no address, no update).
    private IVComFactory _Factory => DependencyService.Get<IVComFactory>();

    public string GetJ1AnalyzerIPFirstOrDefault()
    {
      return _Factory?.GetJ1AnalyzerIPFirstOrDefault();
    }

    public Task<bool> J1AnalyzerIsConnectedViaGrpc(string ipJ1)
    {
      return _Factory?.J1AnalyzerIsConnectedViaGrpc(ipJ1) ?? Task.FromResult(false);
    }

    public Task<bool> J1AnalyzerSoftwareUpdate(string ipJ1)
    {
      return _Factory?.J1AnalyzerSoftwareUpdate(ipJ1) ?? Task.FromResult(false);
    }
  }
}
