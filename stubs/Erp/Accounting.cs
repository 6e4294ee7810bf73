// ERP stand-in: accounting ('F','B' account balances summed from the postings, 'F','B','K' account plan of a company).
using System.Globalization;

namespace Erp;

public static class Accounting
{
    /// <summary>The five balance types in answer order: this year, previous year, budget, forecast, accrual.</summary>
    public const string Types = "DFBPA";
    public const int Cells = 25;
    public const string Postings = "KTR";

    // Request: bor 3, pin 1, dat 6. Answer: kop 3 (the company whose account plan is used), fnr 1.
    public static byte[] Plan(ErpData data, Request r)
    {
        var company = data.Companies.Find(c => c.Id == r.Text(48, 3));
        return new Answer(r.Fn, r, company is null ? (short)112 : (short)0)
            .Fixed(company?.AccountPlan ?? "", 3).Fixed(company?.Fnr ?? " ", 1).ToArray();
    }

    // Request: 'B', fnr 1, rpt 1, pin 1, bor 3 (company), tpt 1, kst s (cost centre, 0 = all), dat 6 (from account),
    // rar 4 (year code, last digit of the year), bol 6 (to account, blank = dat), pro 2 (project, blank = all),
    // ext 6 (extra, blank = all), spr 1, rea 1.
    // Answer: company 3, 'B', 3 status bytes, then per type (D F B P A) 25 cells of 13 bytes: cell p = the sum of
    // the postings of period p (0 = opening balance).
    public static byte[] Balances(ErpData data, Request r)
    {
        string company = r.Text(52, 3), from = r.Text(58, 6).Trim(), to = r.Text(68, 6).Trim();
        string year = r.Text(64, 4).Trim(), project = r.Text(74, 2).Trim(), extra = r.Text(76, 6).Trim();
        short costCentre = r.Short(56);
        if (to.Length == 0)
            to = from;
        var yearCode = year.Length > 0 ? year[^1..] : (DateTime.Today.Year % 10).ToString();
        var sums = new decimal[Types.Length, Cells];
        var t = data.TableByName(Postings)!;
        foreach (var row in t.Rows)
        {
            string Value(string id) => t.Value(row, id).Trim();
            var type = Value("TYP") is [var code] ? Types.IndexOf(code) : -1;
            if (type < 0 || Value("BOL") != company || Value("RAR") != yearCode || !int.TryParse(Value("PNC"), out var period)
                || period >= Cells || (from.Length > 0 && Keys.Compare(Value("KTO"), from) < 0)
                || (to.Length > 0 && Keys.Compare(Value("KTO"), to) > 0)
                || (costCentre != 0 && Value("KST") != costCentre.ToString()) || (project.Length > 0 && Value("PRO") != project)
                || (extra.Length > 0 && Value("EXT") != extra))
                continue;
            sums[type, period] += decimal.Parse(Value("BEL"), CultureInfo.InvariantCulture);
        }
        var a = new Answer(r.Fn, r).Fixed(company, 3).Byte('B').Fixed("", 3);
        for (var type = 0; type < Types.Length; type++)
            for (var cell = 0; cell < Cells; cell++)
                a.Fixed(sums[type, cell].ToString("0.00", CultureInfo.InvariantCulture), 13);
        return a.ToArray();
    }
}
