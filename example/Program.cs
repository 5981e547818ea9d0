// Does the engine's part: takes the loader, loads each url as TEXT (saved to savePath) and runs
// frames until every callback is back.
// dotnet run --project example -- <savePath> <url> [<url> ...]
using System;
using System.Threading;
using UnityEngine;
using ZalvaNo;

class Program
{
	static int Main(string[] args) {
		if (args.Length < 2) {
			Console.Error.WriteLine("usage: <savePath> <url> [<url> ...]");
			return 2;
		}
		Loader.Instance.Init(args[0]);
		int waiting = args.Length - 1;
		for (int i = 1; i < args.Length; i++) {
			Loader.Instance.Load(new LoadInfo {
				Url = args[i], Type = WWWEnum.TEXT, IsSaveFile = true, Param = args[i],
				Callback = (obj, param) => {
					string url = (string)param;
					Console.WriteLine(obj == null ? url + ": failed" : url + ": " + obj);
					Console.WriteLine("  saved at: " + Loader.Instance.GetLocalPathFromUrl(url));
					waiting--;
				}
			});
		}
		for (int frame = 0; waiting > 0 && frame < 1000; frame++) {
			MonoBehaviour.RunFrame();
			Thread.Sleep(10);
		}
		return waiting == 0 ? 0 : 1;
	}
}
