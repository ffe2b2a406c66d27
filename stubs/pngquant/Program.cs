// Plain stand-in for tools\pngquant.exe, the separate lossy PNG compressor that Window1 runs
// when 压缩图片 is ticked. It takes "--force --speed=<n> --output <out> <in>" and leaves the
// picture as it is, copying <in> to <out> when they differ. The real pngquant.exe may replace it.
using System;
using System.IO;

namespace pngquant
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var at = Array.IndexOf(args, "--output");
            if (at < 0 || at + 2 >= args.Length)
            {
                Console.Error.WriteLine("usage: pngquant --force --speed=<n> --output <out> <in>");
                return 1;
            }
            var output = args[at + 1];
            var input = args[args.Length - 1];
            if (Path.GetFullPath(output) != Path.GetFullPath(input))
            {
                File.Copy(input, output, true);
            }
            return 0;
        }
    }
}
