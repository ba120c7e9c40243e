/*
 * Entry point of the openac-protocol URL handler: it parses the single command-line argument into
 * a ProtocolArgument, runs one handler chosen by the command, and may report the outcome to a
 * return URL. Logging goes to a WindowsLogger whose Debug level is switched on by a debug switch
 * or an attached debugger. The open, pdf_export and print commands go through the starter and
 * print-implementation factories keyed on file extension, while printers, scanners, scan and ping
 * call module functions directly. Exceptions from handlers are caught per command and turned into
 * error results or log lines. A result is sent back only when one was produced and a ReturnUrl is
 * present.
 */
using Microsoft.Extensions.Logging;
using OpenACInterface.Koppelingen.Types;
using OpenACInterface.Koppelingen.Types.Protocol;
using OpenACProtocolHandler.Interfaces;
using OpenACProtocolHandler.Modules;
using OpenACProtocolHandler.PrintImplementaties;
using OpenACProtocolHandler.Starters;
using System.Diagnostics;
using System.Net;

namespace OpenACProtocolHandler
{
    class Program
    {
        private static string GetVersion()
        {
            return AppVersion.Version;
        }

        static void Main(string[] args)
        {
            var debug = false;

            // Debug is left out at first; it is added only after the argument has been parsed and
            // a debug switch or a debugger is found.
            var levels = new List<LogLevel>
            {
                LogLevel.Information,
                LogLevel.Warning,
                LogLevel.Error
            };
            var logger = new WindowsLogger(levels);

            // Without an argument there is nothing to parse, so the handler logs the problem and
            // exits without sending any result.
            if (args.Length == 0)
            {
                logger.LogError("Geen argument opgegeven aan de protocol handler");
                return;
            }

            // The scheme prefix is removed from the raw argument before URL-decoding, so only the
            // encoded remainder is decoded and handed to ProtocolArgument.
            var argumenten = new ProtocolArgument(WebUtility.UrlDecode(args[0].Replace("openac-protocol:", "")));
            if (argumenten.HasSwitch("debug") || Debugger.IsAttached)
            {
                debug = true;
                levels.Add(LogLevel.Debug);
                // The logger is rebuilt from the level list, which now includes Debug, and that
                // new logger is used for the rest of the run.
                logger = new WindowsLogger(levels);
            }

            if (debug)
            {
                logger.LogDebug($"argumenten = {argumenten}");
                logger.LogDebug("argumenten.Extensie = " + argumenten.Extensie);
            }

            bool useWebdav = false;
            // A token is inserted into the filename only for http(s) files used by open,
            // pdf_export or print, and never for the easi, aicx, cicx, daw and lbx extensions;
            // useWebdav itself is only reported in the debug log.
            if (argumenten.GetFilename().StartsWith("http"))
            {
                if (argumenten.Commando == "open" || argumenten.Commando == "pdf_export" || argumenten.Commando == "print")
                {
                    if (argumenten.Extensie != "easi" && argumenten.Extensie != "aicx" && argumenten.Extensie != "cicx" && argumenten.Extensie != "daw" && argumenten.Extensie != "lbx")
                    {
                        useWebdav = true;
                        argumenten.InsertTokenIntoFilename();
                    }
                }

            }

            if (debug)
            {
                logger.LogDebug($"useWebdav = {useWebdav}");
                logger.LogDebug("DataUrl = " + argumenten.DataUrl);
                logger.LogDebug("argumenten.Commando = " + argumenten.Commando);
            }

            // Stays null for printers, scanners, ping, unknown commands and a failed scan, so
            // nothing is sent to the ReturnUrl in those cases.
            Result? result = null;
            switch (argumenten.Commando)
            {
                case "open":
                    // Starter.Get maps the extension to an application starter and falls back to
                    // BijlageStarter for anything it does not list.
                    var starter = OpenACProtocolHandler.Starters.Starter.Get(argumenten);
                    if (starter != null)
                    {
                        try
                        {
                            result = starter.Start(argumenten, logger);
                            // A message from a start is logged only in debug mode unless the
                            // result code is Error, which always goes to the error log.
                            if (!string.IsNullOrEmpty(result.Message))
                            {
                                if (result.Code == ResultCode.Error)
                                {
                                    logger.LogError(result.Message);
                                }
                                else if (debug)
                                {
                                    logger.LogDebug(result.Message);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception thrown inside a starter, such as a failed metadata
                            // request or malformed XML, becomes an Error result here, so the
                            // ReturnUrl still receives an answer.
                            var message = $"Fout bij het starten van applicatie voor '{argumenten.Extensie}: {ex}";
                            result = new Result
                            {
                                Code = ResultCode.Error,
                                Message = message
                            };
                            logger.LogError(message);
                        }
                    }
                    else
                    {
                        var message = $"Geen starter voor extensie '{argumenten.Extensie}'";
                        result = new Result
                        {
                            Code = ResultCode.Error,
                            Message = message
                        };
                        logger.LogError(message);
                    }

                    break;
                case "pdf_export":
                    var applicatieStarter = OpenACProtocolHandler.Starters.Starter.Get(argumenten);
                    // Only starters that also implement IPdfExporter can export; among the shown
                    // starters these are WordStarter and ExcelStarter, so other extensions end in
                    // the error branch.
                    if (applicatieStarter is IPdfExporter)
                    {
                        var converter = (IPdfExporter)applicatieStarter;
                        try
                        {
                            result = converter.Export(argumenten);
                            if (!string.IsNullOrEmpty(result.Message))
                            {
                                if (result.Code == ResultCode.Error)
                                {
                                    logger.LogError(result.Message);
                                }
                                else if (debug)
                                {
                                    logger.LogDebug(result.Message);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            var message = $"Fout bij het exporteren van '{argumenten.DataUrl}: {ex}";
                            result = new Result
                            {
                                Code = ResultCode.Error,
                                Message = message
                            };
                            logger.LogError(message);
                        }
                    }
                    else
                    {
                        var message = $"Geen PDF-exporter voor extensie '{argumenten.Extensie}'";
                        result = new Result
                        {
                            Code = ResultCode.Error,
                            Message = message
                        };
                        logger.LogError(message);
                    }

                    break;
                case "print":
                    // The implementation is chosen before the dummy switch is checked, so a dummy
                    // print still fails for extensions without an implementation.
                    var printImplementatie = PrintImplementaties.PrintImplementatie.Get(argumenten);
                    if (printImplementatie != null)
                    {
                        try
                        {
                            // With the dummy-print switch no printer is touched, and an OK result
                            // naming the DataUrl is returned.
                            if (argumenten.HasSwitch(ProtocolSwitches.DUMMY_PRINTEN))
                            {
                                result = new Result
                                {
                                    Code = ResultCode.OK,
                                    Message = "Dummy print van '" + argumenten.DataUrl + "'"
                                };

                            }
                            else
                            {
                                // The logger is passed only in debug mode, so printers skip their
                                // own debug tracing otherwise; the result is checked for null
                                // before its code is read.
                                result = printImplementatie.Print(debug ? logger : null);
                                if (result != null && result.Code == ResultCode.Error)
                                {
                                    logger.LogError($"result = {result}");
                                }
                                else if (debug)
                                {
                                    logger.LogDebug($"result = {result}");
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            var message = $"Fout bij het printen van '{argumenten.DataUrl}': {ex}";
                            result = new Result
                            {
                                Code = ResultCode.Error,
                                Message = message
                            };
                            logger.LogError(message);
                        }
                    }
                    else
                    {
                        var message = $"Geen print implementatie voor extensie '{argumenten.Extensie}'";
                        result = new Result
                        {
                            Code = ResultCode.Error,
                            Message = message
                        };
                        logger.LogError(message);
                    }

                    break;
                case "printers":
                    try
                    {
                        // The module gathers and sends the printers itself, so this command
                        // produces no result for the ReturnUrl.
                        Printen.SendPrinters(argumenten, logger);
                    }
                    catch (Exception ex)
                    {
                        logger.LogError($"{ex}");
                        logger.LogError("Fout bij het ophalen/versturen van printers naar '" + argumenten.DataUrl + "'");
                    }
                    break;
                case "scan":
                    try
                    {
                        int aantal;
                        // The dummy-scan switch selects ScanDummy instead of the real scanner;
                        // both return the page count.
                        if (argumenten.HasSwitch(ProtocolSwitches.DUMMY_SCANNEN))
                        {
                            aantal = Scannen.ScanDummy(argumenten, logger);
                        }
                        else
                        {
                            aantal = Scannen.Scan(argumenten, logger);
                        }
                        // Zero pages still gives an OK result for the ReturnUrl, while the message
                        // is written to the error log.
                        if (aantal == 0)
                        {
                            result = new Result
                            {
                                Code = ResultCode.OK,
                                Message = "Er is niets gescand."
                            };
                            logger.LogError("Er is niets gescand.");
                        }
                        else
                        {
                            // With 3 pages the message says 3 pages were scanned, followed by the
                            // DataUrl in quotes.
                            result = new Result
                            {
                                Code = ResultCode.OK,
                                Message = $"Er zijn {aantal} pagina's gescand. '{argumenten.DataUrl}'"
                            };
                            if (debug)
                            {
                                logger.LogDebug($"Er zijn {aantal} pagina's gescand.");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A scan exception leaves result null, so the failure is recorded only in
                        // the log and no answer is sent.
                        logger.LogError($"{ex}");
                        logger.LogError("Fout bij het scannen met scanner '" + argumenten.Device + "'");
                    }
                    break;
                case "scanners":
                    try
                    {
                        // Unlike SendPrinters, SendScanners is not given the logger.
                        Scannen.SendScanners(argumenten);
                    }
                    catch (Exception ex)
                    {
                        logger.LogError($"{ex}");
                        logger.LogError("Fout bij het ophalen/versturen van scanners naar '" + argumenten.DataUrl + "'");
                    }
                    break;
                case "ping":
                    try
                    {
                        // The ping carries the version from AppVersion.
                        Pinger.Ping(argumenten, GetVersion());
                    }
                    catch (Exception ex)
                    {
                        logger.LogError($"{ex}");
                        logger.LogError("Fout bij het versturen van een ping naar '" + argumenten.DataUrl + "'");
                    }
                    break;
                default:
                    // An unknown command leaves result null and only logs the command name.
                    logger.LogError("Onbekend commando " + argumenten.Commando);
                    break;
            }

            // Nothing is sent back unless there is a result and the ReturnUrl is not empty.
            if (result != null && !string.IsNullOrEmpty(argumenten.ReturnUrl))
            {
                if (debug)
                {
                    logger.LogDebug("result = " + result);
                }

                try
                {
                    Responder.SendResult(argumenten.ReturnUrl, result);

                }
                catch (Exception ex)
                {
                    // The message collects the exception text plus up to two levels of inner
                    // exceptions, each on its own line, so the nested causes of a send failure end
                    // up in one log entry.
                    var s = $"Fout bij het versturen van het resultaat van een {argumenten.Commando} commando naar '{argumenten.ReturnUrl}'\n";
                    s += $"{ex}\n";
                    if (ex.InnerException != null)
                    {
                        s += $"{ex.InnerException}\n";
                        if (ex.InnerException.InnerException != null)
                        {
                            s += $"{ex.InnerException.InnerException}\n";
                        }
                    }

                    logger.LogError(s);
                }
            }
        }
    }
}
