// Report configuration page (/report.config): the functions its C# calls through IJSRuntime.
window.reportConfig = {
    // the start-up check: the library that serves this script
    libraryPath: function (name) { return "_content/" + name; },
    // a hidden InputFile of the page (import: report-config-import, Excel definitions: report-config-excel, restore: report-config-restore)
    openFile: function (id) { var input = document.getElementById(id || "report-config-import"); if (input) input.click(); },
    downloadBase64: function (base64, fileName) { download(fileName, "application/octet-stream", atob(base64)); }
};

function download(fileName, type, text) {
    var bytes = new Uint8Array(text.length);
    for (var i = 0; i < text.length; i++) bytes[i] = text.charCodeAt(i) & 0xff;
    var url = URL.createObjectURL(new Blob([type === "application/json" ? text : bytes], { type: type }));
    var link = document.createElement("a");
    link.href = url;
    link.download = fileName;
    document.body.appendChild(link);
    link.click();
    link.remove();
    URL.revokeObjectURL(url);
}

// export of one mapping or of all of them (a.ho 쟓잕)
window.downloadJsonFile = window.downloadJsonFile || function (fileName, json) { download(fileName, "application/json", json); };
// Excel definitions (F1 _UploadCSV)
window.loadFileContent = function () { window.reportConfig.openFile("report-config-excel"); };
// the save-question of the output file (F11)
window.EDPR = window.EDPR || { functions: {} };
window.EDPR.functions.confirmDialogResult = window.EDPR.functions.confirmDialogResult || function () { };
