// The stand-in phone's console: starts the app and reads one command a line from standard input;
// the end of input works as quit. The phone's folder is TALKAPP_PHONE or ~/.talkapp-phone.
//   tap N | type N TEXT | pick N INDEX | toggle N | scroll | back | alert BUTTON-TEXT | web URL | push JSON
//   notifications | open N | offline | online | photo PATH | pause | resume | screen | quit
using System;
using System.IO;
using AndroidHost;

string home = Environment.GetEnvironmentVariable("TALKAPP_PHONE")
    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".talkapp-phone");
var phone = new PhoneHost(home);
Console.Write(phone.Start());
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    if (line.Trim().Length == 0)
        continue;
    Console.WriteLine("> " + line.Trim());
    Console.Write(phone.Do(line));
}
