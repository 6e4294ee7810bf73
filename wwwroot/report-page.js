// Browser functions that the report page (/Report) calls by name through IJSRuntime.

// Local storage (the favourites page stores the chosen report under these keys); report.js may define them too.
window.getStoredSetting = window.getStoredSetting || ((key) => localStorage.getItem(key));
window.storeReportSettings = window.storeReportSettings || ((key, value) => localStorage.setItem(key, value));

// Downloads bytes (base64) as a file.
window.downloadBase64File = (base64, fileName, type) => {
    const bytes = Uint8Array.from(atob(base64), c => c.charCodeAt(0));
    const link = document.createElement("a");
    link.href = URL.createObjectURL(new Blob([bytes], { type: type || "application/octet-stream" }));
    link.download = fileName;
    document.body.appendChild(link);
    link.click();
    link.remove();
    setTimeout(() => URL.revokeObjectURL(link.href), 1000);
};
window.saveAsFile = (fileName, base64) => window.downloadBase64File(base64, fileName);

// The grid as an HTML table that Excel opens.
window.downloadExcel = (html) =>
    window.downloadBase64File(btoa(unescape(encodeURIComponent(html))), "Report.xls", "application/vnd.ms-excel");

// PDF: the browser's print dialog (save as PDF) on the grid's table.
window.printReport = (title, html) => {
    const w = window.open("", "_blank");
    if (!w) return;
    w.document.write("<html><head><meta charset='utf-8'><title>" + title + "</title></head><body>" + html + "</body></html>");
    w.document.close();
    w.focus();
    w.print();
};

// Loader overlay while a long action runs.
window.showMagazineLoader = (show) => {
    let el = document.getElementById("report-loader");
    if (!el) {
        el = document.createElement("div");
        el.id = "report-loader";
        el.style.cssText = "position:fixed;inset:0;background:rgba(255,255,255,.5);z-index:2000;display:none";
        document.body.appendChild(el);
    }
    el.style.display = show === false ? "none" : "block";
};
