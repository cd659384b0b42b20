// Door board stand-in: the serial door boards (Kwik440 controllers) that the hardware service (011, its CRC job)
// drives over a COM port can't be had here, so this plays a chain of them on a Linux pseudo-terminal. It links the
// terminal where the service opens its port (011 opens "COM<n>" in its working directory), answers the version
// poll "I<board>:001" with "V<board>:<version>", sends "R<board>:<card>" for a card swipe that its user types and
// shows every command it gets, such as the door opening "G<board>:<tenths of a second>". Lines end in CR.
// Usage: mono DoorBoard.exe [link path, default $HW_SERVICE_DIR/COM1 (HW_SERVICE_DIR: /tmp/accesscontrol-hw)]
//        [boards, default 1] [firmware version, default 2.04]; then type "<card>" (board 1) or "<board> <card>".
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace DoorBoard
{
    public class DoorBoard : IDisposable
    {
        [DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] static extern int unlockpt(int fd);
        [DllImport("libc", SetLastError = true)] static extern IntPtr ptsname(int fd);
        [DllImport("libc", SetLastError = true)] static extern int open(string path, int flags);
        [DllImport("libc", SetLastError = true)] static extern int close(int fd);
        [DllImport("libc", SetLastError = true)] static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)] static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)] static extern int symlink(string target, string link);
        [DllImport("libc")] static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] static extern void cfmakeraw(byte[] termios);
        [DllImport("libc")] static extern int tcsetattr(int fd, int when, byte[] termios);

        const int O_RDWR = 2, O_NOCTTY = 0x100;

        private readonly int master, slave;
        private readonly int boards;
        private readonly string version;
        private readonly Thread reader;
        private volatile bool running = true;

        /// <summary>Each command the boards got, without its CR, and what they made of it.</summary>
        public event Action<string, string> CommandReceived;

        public string LinkPath { get; }
        public string TerminalName { get; }

        public DoorBoard(string linkPath, int boards, string version)
        {
            this.boards = boards;
            this.version = version;
            master = posix_openpt(O_RDWR | O_NOCTTY);
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
                throw new IOException("No pseudo-terminal: errno " + Marshal.GetLastWin32Error());
            TerminalName = Marshal.PtrToStringAnsi(ptsname(master));
            // The boards keep the terminal's own end open too, so that it lives on while the service closes its port.
            slave = open(TerminalName, O_RDWR | O_NOCTTY);
            byte[] termios = new byte[256];
            tcgetattr(slave, termios);
            cfmakeraw(termios);
            tcsetattr(slave, 0, termios);
            LinkPath = Path.GetFullPath(linkPath);
            File.Delete(LinkPath);
            if (symlink(TerminalName, LinkPath) != 0)
                throw new IOException("Cannot link " + LinkPath + ": errno " + Marshal.GetLastWin32Error());
            reader = new Thread(Read) { IsBackground = true, Name = "DoorBoard" };
            reader.Start();
        }

        /// <summary>A card is presented at the reader of a board.</summary>
        public void Swipe(int board, string card)
        {
            Send("R" + board + ":" + card);
        }

        private void Send(string line)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(line + "\r");
            write(master, bytes, (IntPtr)bytes.Length);
        }

        private void Read()
        {
            byte[] buffer = new byte[256];
            StringBuilder line = new StringBuilder();
            while (running)
            {
                int count = (int)read(master, buffer, (IntPtr)buffer.Length);
                if (count <= 0)
                {
                    Thread.Sleep(50);
                    continue;
                }
                foreach (char c in Encoding.ASCII.GetString(buffer, 0, count))
                {
                    if (c == '\r')
                    {
                        Handle(line.ToString());
                        line.Clear();
                    }
                    else if (c != '\n')
                    {
                        line.Append(c);
                    }
                }
            }
        }

        /// <summary>Commands are a letter, the board number, a colon and three digits.</summary>
        private void Handle(string command)
        {
            int colon = command.IndexOf(':');
            int board;
            if (command.Length < 2 || colon < 2 || !int.TryParse(command.Substring(1, colon - 1), out board) || board < 1 || board > boards)
            {
                Show(command, "no board answers");
                return;
            }
            string value = command.Substring(colon + 1);
            switch (command[0])
            {
                case 'I':
                    Send("V" + board + ":" + version);
                    Show(command, "board " + board + ": version asked, answered " + version);
                    break;
                case 'F':
                    Show(command, "board " + board + ": door output forced " + (value == "001" ? "closed" : value));
                    break;
                case 'W':
                    Show(command, "board " + board + ": door state asked");
                    break;
                case 'G':
                    int tenths;
                    Show(command, "board " + board + ": DOOR OPENS" + (int.TryParse(value, out tenths) ? " for " + (tenths / 10m) + " s" : " (" + value + ")"));
                    break;
                default:
                    Show(command, "board " + board + ": command " + command[0]);
                    break;
            }
        }

        private void Show(string command, string meaning)
        {
            CommandReceived?.Invoke(command, meaning);
        }

        public void Dispose()
        {
            running = false;
            File.Delete(LinkPath);
            close(slave);
            close(master);
        }

        static void Main(string[] args)
        {
            string dir = Environment.GetEnvironmentVariable("HW_SERVICE_DIR") ?? "/tmp/accesscontrol-hw";
            Directory.CreateDirectory(dir);
            string link = args.Length > 0 ? args[0] : Path.Combine(dir, "COM1");
            int boards = args.Length > 1 ? int.Parse(args[1]) : 1;
            using (DoorBoard board = new DoorBoard(link, boards, args.Length > 2 ? args[2] : "2.04"))
            {
                board.CommandReceived += (command, meaning) => Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + "  <- " + command + "   " + meaning);
                Console.WriteLine("Door board stand-in: " + boards + " board(s) on " + board.TerminalName + ", linked as " + board.LinkPath);
                Console.WriteLine("Type a card number to swipe it at board 1, or \"<board> <card>\"; an empty line or end of input quits.");
                string input;
                while (!string.IsNullOrEmpty(input = Console.ReadLine()))
                {
                    string[] parts = input.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    int number = 1;
                    if (parts.Length > 1 && !int.TryParse(parts[0], out number))
                    {
                        Console.WriteLine("not \"<board> <card>\"");
                        continue;
                    }
                    board.Swipe(number, parts[parts.Length - 1]);
                    Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + "  -> R" + number + ":" + parts[parts.Length - 1] + "   card swiped at board " + number);
                }
            }
        }
    }
}
