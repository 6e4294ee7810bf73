// Browser functions that the plug-in pages call by name through IJSRuntime.

// Settings kept in the browser (local storage): read one, store one.
window.getStoredSetting = (key) => localStorage.getItem(key);
window.storeReportSettings = (key, value) => localStorage.setItem(key, value);

// Builds a ZIP (stored, not compressed) from files [{ name, content (base64) }] and downloads it as `name`.
window.downloadFilesAsZip = (zipName, files) => {
    const crcTable = Array.from({ length: 256 }, (_, n) => {
        for (let k = 0; k < 8; k++) n = n & 1 ? 0xEDB88320 ^ (n >>> 1) : n >>> 1;
        return n >>> 0;
    });
    const crc32 = (bytes) => bytes.reduce((c, b) => crcTable[(c ^ b) & 0xFF] ^ (c >>> 8), 0xFFFFFFFF) ^ 0xFFFFFFFF;
    const le = (value, size) => Array.from({ length: size }, (_, i) => (value >>> (8 * i)) & 0xFF);
    const parts = [], central = [];
    let offset = 0;
    for (const file of files) {
        const name = new TextEncoder().encode(file.name);
        const data = Uint8Array.from(atob(file.content), c => c.charCodeAt(0));
        const common = [...le(20, 2), ...le(0x0800, 2), ...le(0, 2), ...le(0, 2), ...le(0x21, 2), ...le(crc32(data) >>> 0, 4), ...le(data.length, 4), ...le(data.length, 4), ...le(name.length, 2)];
        const local = new Uint8Array([...le(0x04034B50, 4), ...common, ...le(0, 2), ...name]);
        central.push(new Uint8Array([...le(0x02014B50, 4), ...le(20, 2), ...common, ...le(0, 2), ...le(0, 2), ...le(0, 2), ...le(0, 2), ...le(0, 4), ...le(offset, 4), ...name]));
        parts.push(local, data);
        offset += local.length + data.length;
    }
    const size = central.reduce((s, c) => s + c.length, 0);
    const end = new Uint8Array([...le(0x06054B50, 4), ...le(0, 4), ...le(files.length, 2), ...le(files.length, 2), ...le(size, 4), ...le(offset, 4), ...le(0, 2)]);
    const link = document.createElement("a");
    link.href = URL.createObjectURL(new Blob([...parts, ...central, end], { type: "application/zip" }));
    link.download = zipName;
    document.body.appendChild(link);
    link.click();
    link.remove();
    setTimeout(() => URL.revokeObjectURL(link.href), 1000);
};
