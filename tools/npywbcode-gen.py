#!/usr/bin/env python3
"""Writes src/util/NPyWbCode.dat, the table behind SelveZa.util.NPyWbCode.dic.

One line per GB2312 hanzi (6763), in 区位码 order, 4 tab-separated columns:
character, pinyin (lower case, no tones, u-umlaut as v), 区位码 (4 digits), Wubi 86 full code.
Sources (Debian packages; apt-get install unicode-data rime-data-wubi rime-data-pinyin-simp):
  unicode-data          /usr/share/unicode/Unihan_*.txt.bz2 (Unicode licence): kGB0 = 区位码,
                        kMandarin = most customary reading, kHanyuPinyin/kXHC1983/kTGHZ2013 = all readings
  rime-data-wubi        /usr/share/rime-data/wubi86.dict.yaml (LGPL-3): Wubi 86 codes, longest = full code
  rime-data-pinyin-simp /usr/share/rime-data/pinyin_simp.dict.yaml (Apache-2.0): reading weights
Pinyin is kMandarin, except in GB2312 level 1 (rows 16-55, sorted by pinyin): where the reading that
fits between a polyphone's neighbours differs from kMandarin, the one pinyin_simp weighs more wins
(长 chang, 地 di, 谁 shui, but 了 le, 还 hai, 着 zhe).
usage (from the repository root): python3 tools/npywbcode-gen.py [out]
"""
import bz2, re, sys, unicodedata

U = '/usr/share/unicode/'
WUBI = '/usr/share/rime-data/wubi86.dict.yaml'
PINYIN = '/usr/share/rime-data/pinyin_simp.dict.yaml'
out = sys.argv[1] if len(sys.argv) > 1 else 'src/util/NPyWbCode.dat'


def unihan(name, keys):
    d = {}
    for line in bz2.open(U + name, 'rt', encoding='utf-8'):
        if line.startswith('U+'):
            cp, k, v = line.rstrip('\n').split('\t', 2)
            if k in keys:
                d.setdefault(chr(int(cp[2:], 16)), {})[k] = v
    return d


def toneless(p):
    p = ''.join(c for c in unicodedata.normalize('NFD', p) if c not in '\u0300\u0301\u0304\u030c')
    return unicodedata.normalize('NFC', p).replace('ü', 'v').replace('ê', 'e')


gb = {c: v['kGB0'] for c, v in unihan('Unihan_OtherMappings.txt.bz2', {'kGB0'}).items()}
rd = unihan('Unihan_Readings.txt.bz2', {'kMandarin', 'kHanyuPinyin', 'kXHC1983', 'kTGHZ2013'})
py = {c: toneless(v['kMandarin'].split()[0]) for c, v in rd.items() if 'kMandarin' in v}


def rime(path):
    body = False
    for line in open(path, encoding='utf-8'):
        if body:
            f = line.rstrip('\n').split('\t')
            if len(f) >= 2 and len(f[0]) == 1 and f[0] in gb:
                yield f[0], f[1], float(f[2].rstrip('%')) if len(f) > 2 and f[2] else 0
        body = body or line.startswith('...')


wb = {}  # char -> (code, weight): the longest code wins (full code), then the higher weight
for c, code, w in rime(WUBI):
    old = wb.get(c)
    if not code.startswith('z') and (old is None or (len(code), w) > (len(old[0]), old[1])):  # z: lookup key
        wb[c] = (code, w)
pw = {(c, p): w for c, p, w in rime(PINYIN)}

rows = sorted(gb, key=gb.get)
lv1 = [c for c in rows if gb[c] < '5600']
cand = {c: sorted({toneless(p) for v in rd[c].values() for p in re.findall(r'[^\s,:.0-9*]+', v)}) for c in lv1}
key = lambda p: p.replace('v', 'u')  # GB2312 sorts lü/lüe as lu/lue
anchor = [key(cand[c][0]) if len(cand[c]) == 1 else None for c in lv1]
for i, c in enumerate(lv1):
    if anchor[i] is None:
        lo = next((a for a in reversed(anchor[:i]) if a), '')
        hi = next((a for a in anchor[i + 1:] if a), '~')
        fit = [p for p in cand[c] if lo <= key(p) <= hi]
        if fit and py[c] not in fit and pw.get((c, key(fit[0])), -1) > pw.get((c, key(py[c])), -1):
            py[c] = fit[0]
with open(out, 'w', encoding='utf-8', newline='\n') as o:
    for c in rows:
        o.write('%s\t%s\t%s\t%s\n' % (c, py.get(c, ''), gb[c], wb.get(c, ('',))[0]))
miss = [c for c in rows if c not in py or c not in wb]
print('%d rows, missing pinyin %d, missing wubi %d %s' % (len(rows), sum(c not in py for c in rows),
      sum(c not in wb for c in rows), ''.join(miss)))
