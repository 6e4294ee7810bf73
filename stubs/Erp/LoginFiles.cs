// ERP stand-in: login ('L','I' / 'L','i', 'L','V') and server files ('C','O' open, 'C','R' read, 'C','C' close, 'C','Z' size).
using System.Text;

namespace Erp;

public static class LoginFiles
{
    public const int Chunk = 11500;

    // Request: UID 4, PWD 10, UNM 20, PWC 16, BOL 3, PAT 70, TRM 2, MID 35, MXU s, DAT 6, MOD 1.
    // Answer: the same fields without MOD, always complete (the client reads them before it looks at si0Ret).
    public static byte[] Login(ErpData data, Session session, Request r)
    {
        var company = data.Companies.Find(c => c.Id == r.Company);
        var user = data.Users.Find(u => u.Id == r.Text(48, 4));
        short ret = company is null || user is null ? (short)301 : user.Password != r.Text(52, 10) ? (short)302 : (short)0;
        session.Login = ret == 0 ? new Login(user!.Id, user.Name, company!.Id, company.Path, r.Text(171, 2), r.Text(173, 35)) : null;
        return LoginFields(new Answer(r.Fn, r, ret), session.Login)
            .Short(company?.MaxUsers ?? 0).Fixed(company?.Installed ?? "", 6).ToArray();
    }

    // Request: header only. Answer: uid 4, pwd 10, unm 20, pwc 16, bol 3, pat 70, trm 2, mid 35 of the session's login.
    public static byte[] Verify(Session session, Request r) =>
        LoginFields(new Answer(r.Fn, r, session.Login is null ? (short)301 : (short)0), session.Login).ToArray();

    private static Answer LoginFields(Answer a, Login? login) =>
        a.Fixed(login?.User ?? "", 4).Fixed("", 10).Fixed(login?.Name ?? "", 20).Fixed("", 16).Fixed(login?.Company ?? "", 3)
            .Fixed(login?.Path ?? "", 70).Fixed(login?.Terminal ?? "", 2).Fixed(login?.Machine ?? "", 35);

    // File requests (192 bytes): TYP 1, FNM 128 (ISO-8859-1), fill 3, FNR s (180), FMO s, RBN int32, MLD s, 2 spare.
    private static string FileName(Request r) => Encoding.Latin1.GetString(r.Raw(49, 128)).TrimEnd(' ', '\0');

    private static string? Resolve(ErpData data, Request r)
    {
        var root = Path.GetFullPath(Path.Combine(data.Folder, "files"));
        var file = Path.GetFullPath(Path.Combine(root, FileName(r).TrimStart('/', '\\')));
        return file.StartsWith(root + Path.DirectorySeparatorChar) && File.Exists(file) ? file : null;
    }

    // Answer: the file number (s), −1 when there is no such file.
    public static byte[] Open(ErpData data, Session session, Request r)
    {
        if (Resolve(data, r) is not { } file)
            return new Answer(r.Fn, r, 112).Short(-1).ToArray();
        var number = session.NextFile++;
        session.Files[number] = new OpenFile(File.ReadAllBytes(file));
        return new Answer(r.Fn, r).Short(number).ToArray();
    }

    // Answer: len s, then the next len bytes of the file: full chunks of 11500, then a shorter last one (0 at the end).
    public static byte[] Read(Session session, Request r)
    {
        if (!session.Files.TryGetValue(r.Short(180), out var file))
            return new Answer(r.Fn, r, 112).Short(0).ToArray();
        var length = Math.Min(Chunk, file.Data.Length - file.Position);
        var bytes = file.Data[file.Position..(file.Position + length)];
        file.Position += length;
        return new Answer(r.Fn, r).Short(length).Bytes(bytes).ToArray();
    }

    public static byte[] Close(Session session, Request r) =>
        new Answer(r.Fn, r, session.Files.Remove(r.Short(180)) ? (short)0 : (short)112).ToArray();

    // Answer: the size (int32), −1 when there is no such file.
    public static byte[] Size(ErpData data, Request r) =>
        Resolve(data, r) is { } file
            ? new Answer(r.Fn, r).Int((int)new FileInfo(file).Length).ToArray()
            : new Answer(r.Fn, r, 112).Int(-1).ToArray();
}
