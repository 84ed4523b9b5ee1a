#!/usr/bin/env python3
"""Builds the content that stubs/server/server.py serves in place of the docset mirrors and the
update server (into stubs/server/www/, git-ignored):
  kapeli/feeds/latencyTest_v2.txt
  kapeli/feeds/<Name>.xml, kapeli/feeds/<Name>.tgz, kapeli/feeds/zzz/versions/<Name>/<api>/<Name>.tgz
  kapeli/feeds/zzz/user_contributed/build/index.json, .../build/<Id>/<Id>.tgz and versions/<v>/<Id>.tgz
  downloads.example/updates/v3/latest.txt, downloads.example/downloads/<installer>, releasenotes.html
Each docset is a small real Dash docset: Contents/Info.plist, Contents/Resources/docSet.dsidx
(searchIndex table), Contents/Resources/Documents/*.html, icon.png.

  make_samples.py                      build everything (again)
  make_samples.py --bump NAME          publish a newer version of NAME (Dash or user-contributed): the
                                       last number of its version goes up by one, the archive is rebuilt
  make_samples.py --latest-version V   the update server offers version V (3.0.0 = the program's own)
Python 3 standard library only.
"""
import argparse
import base64
import json
import os
import plistlib
import re
import shutil
import sqlite3
import struct
import tarfile
import tempfile
import zlib

HERE = os.path.dirname(os.path.abspath(__file__))
KAPELI_HOSTS = ["http://newyork.kapeli.com", "http://london.kapeli.com", "http://sanfrancisco.kapeli.com"]
USER_CONTRIB = "feeds/zzz/user_contributed/build"

# Dash docsets (one feed each) and user-contributed docsets: name, title, platform family, colour,
# entries (name, type, page).
DASH = {
    "Pebble": ("Pebble", "pebble", (200, 80, 40), [
        ("print", "Function", "functions.html#print"), ("read_line", "Function", "functions.html#read_line"),
        ("List", "Class", "classes.html#List"), ("Map", "Class", "classes.html#Map"),
        ("Getting Started", "Guide", "index.html")]),
    "Lantern_UI": ("Lantern UI", "lantern", (40, 120, 200), [
        ("Window", "Class", "widgets.html#Window"), ("Button", "Class", "widgets.html#Button"),
        ("on_click", "Event", "events.html#on_click"), ("on_close", "Event", "events.html#on_close"),
        ("Layout Guide", "Guide", "index.html")]),
    "Nimbus": ("Nimbus", "nimbus", (120, 120, 180), [
        ("nimbus.yaml", "File", "config.html#nimbus_yaml"), ("region", "Setting", "config.html#region"),
        ("deploy", "Command", "commands.html#deploy"), ("rollback", "Command", "commands.html#rollback"),
        ("Overview", "Guide", "index.html")]),
}
CONTRIB = {
    "Marmot": ("Marmot", "marmot", (90, 160, 60), [
        ("dig", "Method", "api.html#dig"), ("burrow", "Method", "api.html#burrow"),
        ("Colony", "Class", "api.html#Colony"), ("Marmot Handbook", "Guide", "index.html")],
        {"name": "Sample Author", "link": "https://example.org/sample-author"}),
}
INITIAL_VERSION = {"dash": "1.0/1", "contrib": "1.0"}
APP_MAJOR = 3


def png(rgb, size):
    """A plain square PNG of one colour."""
    row = b"\x00" + bytes(rgb) * size
    def chunk(kind, data):
        return struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data))
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", size, size, 8, 2, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(row * size)) + chunk(b"IEND", b""))


def page(title, version, body):
    return ("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>%s</title></head>\n<body>\n<h1>%s</h1>\n"
            "<p>Sample documentation, version %s.</p>\n%s</body></html>\n" % (title, title, version, body))


def build_docset(name, title, family, colour, entries, version, out_file):
    """Writes <out_file> (.tgz) holding <name>.docset/ with the given version stamped in its pages."""
    tmp = tempfile.mkdtemp()
    try:
        root = os.path.join(tmp, name + ".docset")
        docs = os.path.join(root, "Contents", "Resources", "Documents")
        os.makedirs(docs)
        with open(os.path.join(root, "Contents", "Info.plist"), "wb") as f:
            plistlib.dump({"CFBundleIdentifier": family, "CFBundleName": title, "DocSetPlatformFamily": family,
                           "dashIndexFilePath": "index.html", "isDashDocset": True, "isJavaScriptEnabled": False}, f)
        with open(os.path.join(root, "icon.png"), "wb") as f:
            f.write(png(colour, 16))
        with open(os.path.join(root, "icon@2x.png"), "wb") as f:
            f.write(png(colour, 32))
        pages = {}
        for entry, kind, path in entries:
            file, _, anchor = path.partition("#")
            pages.setdefault(file, []).append((entry, kind, anchor))
        for file, items in pages.items():
            body = "".join("<h2 id=\"%s\">%s</h2>\n<p>The %s <code>%s</code> of %s, described in a few words.</p>\n"
                           % (anchor or "top", entry, kind.lower(), entry, title) for entry, kind, anchor in items)
            if file == "index.html":
                body += "<ul>\n%s</ul>\n" % "".join("<li><a href=\"%s\">%s</a></li>\n" % (p, e) for e, _, p in entries)
            with open(os.path.join(docs, file), "w") as f:
                f.write(page(title if file == "index.html" else "%s - %s" % (title, file[:-5]), version, body))
        db = sqlite3.connect(os.path.join(root, "Contents", "Resources", "docSet.dsidx"))
        db.execute("CREATE TABLE searchIndex(id INTEGER PRIMARY KEY, name TEXT, type TEXT, path TEXT)")
        db.execute("CREATE UNIQUE INDEX anchor ON searchIndex (name, type, path)")
        db.executemany("INSERT INTO searchIndex(name, type, path) VALUES (?, ?, ?)", entries)
        db.commit()
        db.close()
        os.makedirs(os.path.dirname(out_file), exist_ok=True)
        with tarfile.open(out_file, "w:gz", format=tarfile.GNU_FORMAT) as tar:
            tar.add(root, name + ".docset", filter=lambda t: (setattr(t, "uname", ""), setattr(t, "gname", ""), t)[2])
    finally:
        shutil.rmtree(tmp)


def feed_xml(name, version, api_versions):
    urls = "".join("    <url>%s/feeds/%s.tgz</url>\n" % (h, name) for h in KAPELI_HOSTS)
    others = "".join("        <version><name>%s</name></version>\n" % v for v in api_versions)
    return "<entry>\n    <version>%s</version>\n%s    <other-versions>\n%s    </other-versions>\n</entry>\n" % (
        version, urls, others)


def publish_dash(www, name, version, api_versions):
    title, family, colour, entries = DASH[name]
    feeds = os.path.join(www, "kapeli", "feeds")
    build_docset(name, title, family, colour, entries, version, os.path.join(feeds, name + ".tgz"))
    api = version.split("/")[0]
    shutil.copy(os.path.join(feeds, name + ".tgz"), make_dirs(os.path.join(feeds, "zzz", "versions", name, api, name + ".tgz")))
    with open(os.path.join(feeds, name + ".xml"), "w") as f:
        f.write(feed_xml(name, version, api_versions))


def publish_contrib(www, index, name, version):
    title, family, colour, entries, author = CONTRIB[name]
    build = os.path.join(www, "kapeli", USER_CONTRIB, name)
    build_docset(name, title, family, colour, entries, version, os.path.join(build, name + ".tgz"))
    shutil.copy(os.path.join(build, name + ".tgz"), make_dirs(os.path.join(build, "versions", version, name + ".tgz")))
    old = index["docsets"].get(name, {}).get("specific_versions", [])
    index["docsets"][name] = {
        "name": title, "author": author, "version": version, "archive": name + ".tgz", "aliases": [family],
        "icon": base64.b64encode(png(colour, 16)).decode(), "icon@2x": base64.b64encode(png(colour, 32)).decode(),
        "specific_versions": [{"version": version, "archive": "versions/%s/%s.tgz" % (version, name)}] +
                             [v for v in old if v["version"] != version]}


def make_dirs(file):
    os.makedirs(os.path.dirname(file), exist_ok=True)
    return file


def write_update_server(www, latest):
    base = os.path.join(www, "downloads.example")
    installer = "Velocity-%s.msi" % latest
    with open(make_dirs(os.path.join(base, "updates", "v%d" % APP_MAJOR, "latest.txt")), "w", newline="") as f:
        f.write("\r\n".join([latest, str(APP_MAJOR), "https://downloads.example/releasenotes.html", installer,
                             "https://downloads.example/upgrade.html"]) + "\r\n")
    with open(make_dirs(os.path.join(base, "downloads", installer)), "w") as f:
        f.write("Stand-in installer package for Velocity %s (read by the msiexec stand-in only).\n" % latest)
    with open(os.path.join(base, "releasenotes.html"), "w") as f:
        f.write(page("Velocity release notes", latest, "<p>Sample release notes.</p>\n"))


def bump(version):
    """Raises the last number of a version: 1.0/1 -> 1.0/2, 1.0 -> 1.1."""
    m = re.search(r"(\d+)$", version)
    return version[:m.start()] + str(int(m.group(1)) + 1)


def main():
    parser = argparse.ArgumentParser(description=__doc__, formatter_class=argparse.RawDescriptionHelpFormatter)
    parser.add_argument("--www", default=os.path.join(HERE, "www"))
    parser.add_argument("--bump", metavar="NAME", help="publish a newer version of this docset")
    parser.add_argument("--latest-version", metavar="V", help="version that latest.txt offers (only this is written)")
    parser.add_argument("--if-missing", action="store_true", help="build only when the folder has no samples yet")
    args = parser.parse_args()
    www = args.www
    index_file = os.path.join(www, "kapeli", USER_CONTRIB, "index.json")

    if args.latest_version:
        write_update_server(www, args.latest_version)
    elif args.bump:
        if args.bump in DASH:
            with open(os.path.join(www, "kapeli", "feeds", args.bump + ".xml")) as f:
                xml = f.read()
            version = bump(re.search(r"<version>(.*?)</version>", xml).group(1))
            apis = re.findall(r"<name>(.*?)</name>", xml)
            publish_dash(www, args.bump, version, apis + [v for v in [version.split("/")[0]] if v not in apis])
        elif args.bump in CONTRIB:
            with open(index_file) as f:
                index = json.load(f)
            version = bump(index["docsets"][args.bump]["version"])
            publish_contrib(www, index, args.bump, version)
            with open(index_file, "w") as f:
                json.dump(index, f, indent=2)
        else:
            parser.error("unknown docset %s (known: %s)" % (args.bump, ", ".join(list(DASH) + list(CONTRIB))))
        print("%s is now version %s" % (args.bump, version))
    elif not (args.if_missing and all(os.path.isfile(f) for f in [index_file] + [
            os.path.join(www, "kapeli", "feeds", name + ".xml") for name in DASH])):
        shutil.rmtree(os.path.join(www, "kapeli"), ignore_errors=True)
        with open(make_dirs(os.path.join(www, "kapeli", "feeds", "latencyTest_v2.txt")), "w") as f:
            f.write("Latency test file for the docset mirrors.\n")
        for name in DASH:
            publish_dash(www, name, INITIAL_VERSION["dash"], [INITIAL_VERSION["dash"].split("/")[0]])
        index = {"docsets": {}}
        for name in CONTRIB:
            publish_contrib(www, index, name, INITIAL_VERSION["contrib"])
        with open(index_file, "w") as f:
            json.dump(index, f, indent=2)
        write_update_server(www, "%d.0.0" % APP_MAJOR)
        print("samples written to %s" % www)


if __name__ == "__main__":
    main()
