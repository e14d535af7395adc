mergeInto(LibraryManager.library, {
    SetLocalStorage: function (key, value) {
        localStorage.setItem(UTF8ToString(key), UTF8ToString(value));
    },

    // The stored string, or an empty one, in memory that the caller frees.
    GetLocalStorage: function (key) {
        var value = localStorage.getItem(UTF8ToString(key)) || "";
        var size = lengthBytesUTF8(value) + 1;
        var buffer = _malloc(size);
        stringToUTF8(value, buffer, size);
        return buffer;
    },

    RemoveLocalStorage: function (key) {
        localStorage.removeItem(UTF8ToString(key));
    }
});
