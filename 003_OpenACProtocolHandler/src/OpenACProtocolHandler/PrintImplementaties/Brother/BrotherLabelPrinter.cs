/*
 * Prints labels on a Brother printer through the bpac library. It opens the template named in the
 * arguments and downloads label data with Printen.GetLabelData. Each label becomes its own print
 * job after its matching values are copied into the template's named objects. Failures come back
 * as an error Result rather than an exception.
 */
using bpac;
using Microsoft.Extensions.Logging;
using OpenACInterface.Koppelingen.Types;
using OpenACInterface.Koppelingen.Types.Protocol;
using OpenACProtocolHandler.Interfaces;
using OpenACProtocolHandler.Modules;
using System.Collections.Generic;

namespace OpenACProtocolHandler.PrintImplementaties.Brother
{
	public class BrotherLabelPrinter: IPrintImplementatie
	{
		ProtocolArgument _args;

		static bool _isInitialized = false;

		public BrotherLabelPrinter(ProtocolArgument args)
		{
			_args = args;
		}

		public Result Print(WindowsLogger logger)
		{
			if(logger != null)
			{
				logger.LogDebug("BrotherLabelPrinter.Print()");
				logger.LogDebug($"_args.Sjabloon = {_args.Sjabloon}");
				logger.LogDebug($"_args.Device = {_args.Device}");
				logger.LogDebug($"_args.DataUrl = {_args.DataUrl}");
			}

			var result = new Result();
			var bpacDoc = new bpac.Document();

			try
			{
				// A template that cannot be opened ends the run with an error Result before
				// anything is printed.
				if(! bpacDoc.Open(_args.Sjabloon))
				{
					result.Code = ResultCode.Error;
					result.Message = $"Het sjabloon '{_args.Sjabloon}' kon niet worden ingelezen. Er wordt niks geprint.";
					if(logger != null)
					{
						logger.LogDebug(result.Message);
					}
					return result;
				}

				bpacDoc.SetPrinter(_args.Device, true);

				var labels = Modules.Printen.GetLabelData(_args.DataUrl, logger).ToDictList();
				// Object names are read once; each label then fills only the objects whose names
				// it has as keys.
				var objectNames = new List<string>();
				foreach(bpac.Object fieldObject in bpacDoc.Objects)
				{
					objectNames.Add(fieldObject.Name);
				}

				foreach(var label in labels)
				{
					foreach(var name in objectNames)
					{
						var found = label.TryGetValue(name, out var value);
						if(found)
						{
							// Objects a label has no value for keep the text the previous label
							// set, since the same document is reused.
							bpacDoc.GetObject(name).Text = value;
						}
					}
					bpacDoc.StartPrint("", PrintOptionConstants.bpoDefault);
					bpacDoc.PrintOut(1, PrintOptionConstants.bpoDefault);
					bpacDoc.EndPrint();
				}

				bpacDoc.Close();

				return result;
			}
			catch(System.Exception exc)
			{
				// Any exception closes the document and is returned as an error Result carrying
				// its message.
				bpacDoc.Close();
				return new Result()
				{
					Code = ResultCode.Error,
					Message = exc.Message
				};
			}
		}
	}
}
